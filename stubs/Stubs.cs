// Stand-in for the host's chip plug-in framework (ChipCommon, Nova.*, PDLayer.Bin) and for GalaSoft.MvvmLight,
// neither of which is served here: only what MBI5986ND.cs uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ChipCommon.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;

namespace GalaSoft.MvvmLight
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace ChipCommon.Attributes
{
    public class ChipPluginAttribute : Attribute
    {
        public ChipPluginAttribute(string name, string id, bool option, string version, string remark)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace ChipCommon.Enums
{
    public enum TransferState
    {
        Init
    }
}

namespace ChipCommon.Model
{
    public class KeyAndValue
    {
        public int Key { get; set; }
        public int Value { get; set; }
        public string DispalyName { get; set; }
    }
}

namespace ChipCommon.Interfaces
{
    public interface ICommunication2
    {
        List<TSource> GetPackages<TSource>();
    }

    public interface IConvertChipReadDataFromScanBoard
    {
        void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card);
    }

    public interface IDecodeCbbInterface
    {
        byte[] GetDecodeRamTable(byte[] ramtable = null, bool issmart = false);
    }
}

namespace ChipCommon
{
    public static class SendPackage
    {
        public static PDLayer.Bin.Block GetBlock(byte[] data, int address, int start, int length, int type)
        {
            return new PDLayer.Bin.Block { Address = address, Data = data };
        }
    }
}

namespace PDLayer.Bin
{
    public class Block
    {
        public int Address;
        public byte[] Data;
    }
}

namespace Nova.SILayer.HardwareWrapper
{
    public class PackageRequest
    {
        public int TagAddr;
        public byte[] DataFour;
        public int Offset;
        public int SleepTime;
    }
}

namespace Nova.DMLayer.Common
{
    public class CommonConstValue
    {
        public static CommonConstValue Instance { get; } = new CommonConstValue();
        public ReceiverCard ReceiverCardInstance { get; } = new ReceiverCard();
    }
}

namespace Nova.DMLayer.Common.Data
{
    public class DecodeParamCBB
    {
        public int BlankTime;
        public int RowChangPointEndLabCbb;
        public int RowCtrlEnd;
        public int TimingTableMultiple;
        public int TimingConfigMode;
        public char[] DecodeRamTableA;
        public char[] DecodeRamTableB;
        public char[] DecodeRamTableC;
        public uint ScanSwitchBaseAddr;
        public uint FirstScanSwitchBaseAddr;
    }
}

namespace Nova.DMLayer.Object.ScanBoard
{
    public class ScanBoardConstData
    {
        public DecodeParamCBB DecodeParamCBB { get; } = new DecodeParamCBB();
    }
}

namespace Nova.DMLayer.Object
{
    public class ReceiverCard
    {
        public ScanBoardConstData ConstData { get; } = new ScanBoardConstData();
    }
}

namespace Nova.DMLayer.Object.Cabinet
{
    public class CabinetConvertHelper
    {
        public class RecviverCardReadParam
        {
            public byte[] Address200Data;
        }
    }
}

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    public abstract class CodeChipAbstract : GalaSoft.MvvmLight.ViewModelBase
    {
        private const string HexDigits = "0123456789ABCDEF";

        public abstract void InitParam(TransferState transferState);

        public static T GetPackage<T>(T package)
        {
            return package;
        }

        public static char[] ProcessArray(char[] table, List<Tuple<int, int, int>> changes)
        {
            char[] result = (char[])table.Clone();
            foreach (Tuple<int, int, int> change in changes)
            {
                result[change.Item1] = HexDigits[change.Item3 << change.Item2];
            }
            return result;
        }

        public static string DecodeScanboardData(byte[] data, List<Tuple<int, int, int>> changes)
        {
            return new string(ProcessArray(data.Select(x => HexDigits[x]).ToArray(), changes));
        }

        public static void CopyArrayMerge(char[] c, char[] a, char[] b, ref byte[] ramtable)
        {
            int lengthA = a == null ? 0 : a.Length;
            CopyTable(c, 0, ref ramtable);
            CopyTable(a, (c.Length + 1) / 2 * 2, ref ramtable);
            CopyTable(b, (c.Length + lengthA + 1) / 2 * 2, ref ramtable);
        }

        private static void CopyTable(char[] table, int start, ref byte[] ramtable)
        {
            if (table == null) return;
            if (ramtable.Length < start + table.Length)
                Array.Resize(ref ramtable, start + table.Length);
            for (int i = 0; i < table.Length; i++)
            {
                ramtable[start + i] = (byte)HexDigits.IndexOf(table[i]);
            }
        }

        protected void InitDecode5958Param()
        {
            DecodeParamCBB param = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            param.DecodeRamTableA = null;
            param.DecodeRamTableB = null;
        }

        protected void UpdateDecodeRamTable(int blankTime, int rowChangPointEnd, int rowCtrlEnd)
        {
            DecodeParamCBB param = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            param.DecodeRamTableA = (blankTime.ToString("X") + rowChangPointEnd.ToString("X")).ToCharArray();
            param.DecodeRamTableB = rowCtrlEnd.ToString("X").ToCharArray();
        }
    }
}
