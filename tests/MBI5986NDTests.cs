/*
 * xUnit tests that drive MBI5986ND the way a host does, with InitParam called first through Start.
 * They cover the choice of short-circuit level, the packages built for it, reading it back from a
 * 512-byte buffer, and merging the decode RAM table. Results are read both from the chip and from
 * the DecodeParamCBB of the shared receiver card. Values written to that shared object, such as
 * BlankTime at the end, stay there for any test that runs later.
 */
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Cabinet;
using Nova.SILayer.HardwareWrapper;
using Xunit;

namespace DecodeChip_MBI5986ND.Tests
{
    // The receiver card is one shared object: these tests stay in one class, so that they do not run at once.
    public class MBI5986NDTests
    {
        /// <summary>
        /// A fresh chip, already initialised, so each test starts with levels "1" and "2" on offer.
        /// </summary>
        private static MBI5986ND Start()
        {
            var chip = new MBI5986ND();
            chip.InitParam(TransferState.Init);
            return chip;
        }

        [Fact]
        public void InitParamOffersLevelsAndSelectsTheFirst()
        {
            var chip = Start();
            Assert.Equal(new[] { "1", "2" }, chip.EliminateShortCircuitLevel_ItemSourse.Select(x => x.DispalyName));
            Assert.Equal("1", chip.EliminateShortCircuitLevel.DispalyName);
        }

        [Fact]
        public void ChoosingALevelPicksTheItemWithItsKey()
        {
            var chip = Start();
            var raised = new List<string>();
            chip.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            // The assigned object is a new one that only carries Key 1; the setter swaps it for
            // the list item with that key and raises a single change notification.
            chip.EliminateShortCircuitLevel = new ChipCommon.Model.KeyAndValue { Key = 1 };
            Assert.Same(chip.EliminateShortCircuitLevel_ItemSourse[1], chip.EliminateShortCircuitLevel);
            Assert.Equal(new[] { "EliminateShortCircuitLevel" }, raised);
            // Null keeps the level chosen before it, so "2" is still selected.
            chip.EliminateShortCircuitLevel = null;
            Assert.Equal("2", chip.EliminateShortCircuitLevel.DispalyName);
        }

        [Fact]
        public void GetPackagesSendsTheLevel()
        {
            // A chip whose InitParam was never called has no level and sends nothing.
            Assert.Empty(new MBI5986ND().GetPackages<PackageRequest>());
            var chip = Start();
            chip.EliminateShortCircuitLevel = chip.EliminateShortCircuitLevel_ItemSourse[1];
            var request = Assert.Single(chip.GetPackages<PackageRequest>());
            Assert.Equal(0x00A0, request.TagAddr);
            Assert.Equal(398, request.Offset);
            Assert.Equal(new byte[] { 1 }, request.DataFour);
            var block = Assert.Single(chip.GetPackages<PDLayer.Bin.Block>());
            // 0x018E is 398, the same offset as the request, here added to a base of 0x02000000.
            Assert.Equal(0x0200018E, block.Address);
            Assert.Equal(new byte[] { 1 }, block.Data);
            // A type argument with no matching package gives an empty list, not an exception.
            Assert.Empty(chip.GetPackages<string>());
        }

        [Fact]
        public void AnalysisChipRelatedDataSelectsTheLevelReadBack()
        {
            var chip = Start();
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            var data = new byte[512];
            data[398] = 1;
            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = data }, ref card);
            Assert.Equal("2", chip.EliminateShortCircuitLevel.DispalyName);
            // A 511-byte buffer, one short of 512, leaves the level read before in place, even
            // though its byte 398 is zero.
            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = new byte[511] }, ref card);
            Assert.Equal("2", chip.EliminateShortCircuitLevel.DispalyName);
        }

        [Fact]
        public void GetDecodeRamTableMergesTheLevelsTable()
        {
            var chip = Start();
            chip.EliminateShortCircuitLevel = chip.EliminateShortCircuitLevel_ItemSourse[1];
            var param = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            var ramtable = new byte[12];
            var result = chip.GetDecodeRamTable(ramtable);
            // The level's table is stored as hexadecimal digit characters; CopyTable turns each
            // one back into its value from 0 to 15.
            Assert.Equal("020104508", new string(param.DecodeRamTableC));
            Assert.Equal(64, param.TimingTableMultiple);
            Assert.Equal(2, param.TimingConfigMode);
            Assert.Equal(10u, param.ScanSwitchBaseAddr);
            // The array passed in is filled in place and returned, because the nine digits of
            // table C and the empty tables A and B fit in its 12 bytes.
            Assert.Same(ramtable, result);
            Assert.Equal(new byte[] { 0, 2, 0, 1, 0, 4, 5, 0, 8, 0, 0, 0 }, result);
            // A null ramtable comes back as null.
            Assert.Null(chip.GetDecodeRamTable(null));

            param.BlankTime = 3;
            param.RowChangPointEndLabCbb = 7;
            param.RowCtrlEnd = 9;
            result = chip.GetDecodeRamTable(new byte[12], true);
            Assert.Equal(12u, param.FirstScanSwitchBaseAddr);
            // With issmart, table A is "37" and table B is "9", built from the values set above. A
            // starts at (9+1)/2*2 = 10 and B at (9+2+1)/2*2 = 12, so the 12-byte array grows to
            // 13.
            Assert.Equal(new byte[] { 0, 2, 0, 1, 0, 4, 5, 0, 8, 0, 3, 7, 9 }, result);
        }
    }
}
