/*
 * Exposes one selectable level for a decode chip, keeps it in step with receiver-card data, and
 * builds the decode RAM table from it. InitParam with the Init state fills a two-item option list
 * and selects the first item, which regenerates the ramTable text through the property setter.
 * Until then the setter ignores input and GetPackages returns nothing. GetPackages turns the
 * chosen key into a one-byte write at offset 398, and AnalysisChipRelatedData reads that same byte
 * back. GetDecodeRamTable processes ramTable into the receiver's decode parameters and merges it
 * with the A and B tables into the caller's buffer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Nova.DMLayer.Common;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using GalaSoft.MvvmLight;

namespace DecodeChip_MBI5986ND
{
    /// <summary>
    /// MODULE DESCRIPTION:MBI5986ND decode芯片
    /// </summary>
    [ChipPlugin("MBI5986ND", "1", false, "1.0.0", "")]//名称ID和版本
    public class MBI5986ND : CodeChipAbstract, ICommunication2, IConvertChipReadDataFromScanBoard, IDecodeCbbInterface
    {
        /// <summary>
        /// 消除外加驱动短路
        /// </summary>
        private ObservableCollection<KeyAndValue> eliminateShortCircuitLevel_ItemSourse;

        /// <summary>
        /// Character table read by GetDecodeRamTable; it starts as this literal and is replaced by
        /// UpdateCabaplity whenever a non-null level is selected.
        /// </summary>
        private string ramTable = "020004508";

        /// <summary>
        /// Receiver card taken from the singleton when the object is built; GetDecodeRamTable
        /// writes its decode parameters into this instance.
        /// </summary>
        private readonly ReceiverCard receiver = CommonConstValue.Instance.ReceiverCardInstance;


        /// <summary>
        /// 界面刷新回调函数
        /// </summary>
        /// <param name="transferState"></param>
        public override void InitParam(TransferState transferState)
        {
          
            // Only the Init state builds the option list; other states leave the current list and
            // selection as they are.
            if (transferState == TransferState.Init)
            {
                this.InitItemSource();
            }
        }

        /// <summary>
        /// 消除外加驱动短路等级
        /// </summary>
        public ObservableCollection<KeyAndValue> EliminateShortCircuitLevel_ItemSourse
        {
            get { return this.eliminateShortCircuitLevel_ItemSourse; }
            set
            {
                this.eliminateShortCircuitLevel_ItemSourse = value;
                this.RaisePropertyChanged("EliminateShortCircuitLevel_ItemSourse");
            }
        }

        /// <summary>
        /// 消除外加驱动短路等级界面选择
        /// </summary>
        private KeyAndValue eliminateShortCircuitLevel;

        /// <summary>
        /// 消除外加驱动短路等级界面选择
        /// </summary>
        public KeyAndValue EliminateShortCircuitLevel
        {
            get
            {
                return this.eliminateShortCircuitLevel;
            }
            set
            {
                // A null value, or a set made before InitParam has built the list, is ignored
                // without notification. Otherwise the stored item is the list's own entry with the
                // same Key, so an unknown key stores null and UpdateCabaplity then leaves ramTable
                // unchanged.
                if (value == null
                     || EliminateShortCircuitLevel_ItemSourse == null)
                    return;
                this.eliminateShortCircuitLevel = EliminateShortCircuitLevel_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                UpdateCabaplity();
                this.RaisePropertyChanged("EliminateShortCircuitLevel");
            }
        }


        /// <summary>
        /// 获取启动数据包及打包模组校正系数
        /// </summary>
        /// <typeparam name="TSource">数据类型</typeparam>
        /// <returns></returns>
        public List<TSource> GetPackages<TSource>()
        {
            List<TSource> packages = new List<TSource>();
            // With no selection the list is empty; any TSource other than the two handled types
            // also yields an empty list.
            if (EliminateShortCircuitLevel == null) return packages;
            // The built list only has keys 0 and 1, so the byte cast keeps them unchanged.
            Byte para = (Byte)EliminateShortCircuitLevel.Key;
            if (typeof(TSource) == typeof(PackageRequest))
            {
                PackageRequest Package = new PackageRequest();
                Package.TagAddr = 0x00A0;
                Package.DataFour = new byte[] { para};
                // AnalysisChipRelatedData reads offset 398 back from the 0x200 data; the block
                // branch's address 0x0200018E also ends in 0x18E, which is 398.
                Package.Offset = 398;
                Package.SleepTime = 0;
                packages.Add((TSource)(object)CodeChipAbstract.GetPackage<PackageRequest>(Package));
            }
            else if (typeof(TSource) == typeof(PDLayer.Bin.Block))
            {
                //发送上行的模式
                packages.Add((TSource)(object)CodeChipAbstract.GetPackage<PDLayer.Bin.Block>
                    (SendPackage.GetBlock(new byte[] { para},
                    0x0200018E,
                    0,
                    0,
                    0)));
            }

            return packages;
        }

        /// <summary>
        /// 分析芯片相关数据
        /// </summary>
        /// <param name="readScanBoardParam"></param>
        /// <param name="card"></param>
        public void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            // At least 512 bytes are required so that index 398 is in range; shorter or missing
            // data leaves the selection untouched.
            if (readScanBoardParam == null || readScanBoardParam.Address200Data == null
             || readScanBoardParam.Address200Data.Length < 512) return;

            Byte[] data = readScanBoardParam.Address200Data;
            // If byte 398 matches no key, or the list is null, the lookup yields null, which the
            // setter ignores, so the previous level stays. For example, a byte of 1 selects the
            // item shown as "2".
            EliminateShortCircuitLevel = EliminateShortCircuitLevel_ItemSourse?.FirstOrDefault(x => x.Key == data[398]);
        }

        private void UpdateCabaplity()
        {
            if (EliminateShortCircuitLevel == null) return;
            int level = EliminateShortCircuitLevel.Key;

            Byte[] DataSource = { 0x00, 0x02, 0x00, 0x00, 0x00, 0x04, 0x05, 0x00, 0x08,
            };

            List<Tuple<int, int, int>> PosChange = new List<Tuple<int, int, int>>()
            {
              new Tuple<int, int, int>(0x03,0X00,level),
            };
            // DecodeScanboardData applies the single position change carrying the level to the
            // fixed source bytes, and its result replaces ramTable.
            ramTable = CodeChipAbstract.DecodeScanboardData(DataSource, PosChange);
        }

        private void InitItemSource()
        {
            List<KeyAndValue> items = new List<KeyAndValue>(){
                new KeyAndValue() { Key = 0, Value = 0x00, DispalyName = "1" },
               new KeyAndValue() { Key = 1, Value = 0x05, DispalyName = "2" }
            };
            EliminateShortCircuitLevel_ItemSourse = new ObservableCollection<KeyAndValue>(items);
            // Selecting through the property runs UpdateCabaplity, so ramTable is regenerated for
            // key 0 right after initialization.
            EliminateShortCircuitLevel = EliminateShortCircuitLevel_ItemSourse[0];

        }

        /// <summary>
        /// 获取12位DecodeSRAM RamTable数据接口
        /// </summary>
        /// <returns></returns>
        public byte[] GetDecodeRamTable(byte[] ramtable = null, bool issmart = false)
        {
            // The smart path first reinitializes the decode parameters through the base class,
            // then applies the receiver's current blank time and row-change settings.
            if (issmart)
            {
                InitDecode5958Param();
                UpdateDecodeRamTable(receiver.ConstData.DecodeParamCBB.BlankTime,
                                 receiver.ConstData.DecodeParamCBB.RowChangPointEndLabCbb,
                                 receiver.ConstData.DecodeParamCBB.RowCtrlEnd);
            }
            // These two values are written on every call, whether or not a ramtable buffer is
            // supplied.
            receiver.ConstData.DecodeParamCBB.TimingTableMultiple = 64;
            receiver.ConstData.DecodeParamCBB.TimingConfigMode = 2;
            List<Tuple<int, int, int>> PosChange = new List<Tuple<int, int, int>>()
            {
              new Tuple<int, int, int>(0x00,0x00,0x00),
            };
            char[] RamTableArr = CodeChipAbstract.ProcessArray(ramTable.ToCharArray(), PosChange);
            // A clone is stored, so the C table does not share its array with RamTableArr.
            receiver.ConstData.DecodeParamCBB.DecodeRamTableC = (char[])(RamTableArr.Clone());
            // Rounds the C table length up to an even number; for example, 9 characters give 10.
            receiver.ConstData.DecodeParamCBB.ScanSwitchBaseAddr = (uint)(RamTableArr.Length % 2 == 0 ?
                                RamTableArr.Length : RamTableArr.Length + 1);
            int first = receiver.ConstData.DecodeParamCBB.DecodeRamTableA == null ?
                0 : receiver.ConstData.DecodeParamCBB.DecodeRamTableA.Length;

            // Applies the same even rounding to C plus A, with A counted as 0 when null: 9 + 12 =
            // 21 gives 22.
            receiver.ConstData.DecodeParamCBB.FirstScanSwitchBaseAddr = (uint)((RamTableArr.Length + first) % 2 == 0 ?
                RamTableArr.Length + first : RamTableArr.Length + first + 1);
            // All receiver parameters above are already updated before this early return, which
            // hands back the caller's null or empty array as is.
            if (ramtable == null || ramtable.Length == 0)
                return ramtable;
            // Otherwise C, A and B are merged into the caller's buffer through the ref parameter,
            // and that buffer is returned.
            CodeChipAbstract.CopyArrayMerge(RamTableArr, receiver.ConstData.DecodeParamCBB.DecodeRamTableA,
                receiver.ConstData.DecodeParamCBB.DecodeRamTableB, ref ramtable);
            return ramtable;
        }
    }
}
