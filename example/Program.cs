// Plays the host's part: the display controllers' configuration program that loads chip plug-ins is not here.
using System;
using System.Linq;
using ChipCommon.Enums;
using DecodeChip_MBI5986ND;
using Nova.DMLayer.Common;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.SILayer.HardwareWrapper;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // InitParam has to come before anything else: on a chip without it, GetPackages gives
            // no requests, as the tests check.
            MBI5986ND chip = new MBI5986ND();
            chip.InitParam(TransferState.Init);
            Console.WriteLine("levels: " + string.Join(" ", chip.EliminateShortCircuitLevel_ItemSourse.Select(x => x.DispalyName)));

            string name = args.Length > 0 ? args[0] : null;
            chip.EliminateShortCircuitLevel = chip.EliminateShortCircuitLevel_ItemSourse.FirstOrDefault(x => x.DispalyName == name);
            Console.WriteLine("selected: " + chip.EliminateShortCircuitLevel.DispalyName);

            // GetPackages picks its result by type argument; the tests expect one request at
            // offset 398 and one block for the chosen level.
            foreach (PackageRequest request in chip.GetPackages<PackageRequest>())
            {
                Console.WriteLine($"PackageRequest TagAddr 0x{request.TagAddr:X4} Offset {request.Offset}: {BitConverter.ToString(request.DataFour)}");
            }
            foreach (PDLayer.Bin.Block block in chip.GetPackages<PDLayer.Bin.Block>())
            {
                Console.WriteLine($"Block Address 0x{block.Address:X8}: {BitConverter.ToString(block.Data)}");
            }

            // A third argument of "smart" turns on smart mode, which also fills
            // FirstScanSwitchBaseAddr.
            byte[] ramtable = chip.GetDecodeRamTable(new byte[16], args.Length > 2 && args[2] == "smart");
            // GetDecodeRamTable writes its results into this shared receiver card object, so they
            // can be read from here afterwards.
            DecodeParamCBB param = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            Console.WriteLine("DecodeRamTableC: " + new string(param.DecodeRamTableC));
            Console.WriteLine("ramtable: " + BitConverter.ToString(ramtable));
            Console.WriteLine($"ScanSwitchBaseAddr {param.ScanSwitchBaseAddr}, FirstScanSwitchBaseAddr {param.FirstScanSwitchBaseAddr}");

            byte[] data = new byte[512];
            // Byte 398 is where the level is read back from, as in the tests; byte.Parse throws on
            // text that is not a number from 0 to 255.
            data[398] = args.Length > 1 ? byte.Parse(args[1]) : (byte)0;
            ReceiverCard card = CommonConstValue.Instance.ReceiverCardInstance;
            chip.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = data }, ref card);
            Console.WriteLine("read back: " + chip.EliminateShortCircuitLevel.DispalyName);
        }
    }
}
