/*
 * Checks the firmware hex tools: loading Intel HEX files and counting malformed lines, building a
 * full disk image, writing files that load back, comparing chip and disk images, the status lists,
 * the upload log and the Utils conversions. Each test writes to its own temp file, made when the
 * class is constructed and deleted in Dispose. xUnit builds a new instance for every test, so
 * tests never share that file.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SELNOVIA.Firmware;
using SELNOVIA.Upload;
using Xunit;

namespace SELNOVIA.Tests
{
    public class FlashUtilTests : IDisposable
    {
        // program words 0x8000.. and 0x8008.., two config words at 0xF80000, one line without ':'
        static readonly string[] HexLines = {
            ":020000040001F9",
            ":1000000056341200BC9A7800F0DEBC003322110096",
            ":100010006655440099887700CCBBAA00FFEEDD004E",
            "this line has no colon",
            ":0200000401F009",
            ":080000000F00800007007F00E3",
            ":00000001FF" };

        /// <summary>
        /// File.WriteAllLines and storeToFile overwrite the empty temp file, so each test starts
        /// from only the lines it writes.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            // xUnit calls Dispose after each test, including failing ones, so the temp file does
            // not outlive the test.
            File.Delete(file);
        }

        [Fact]
        public void LoadFromFileReadsTheRecordsAndCountsBadLines()
        {
            File.WriteAllLines(file, HexLines);
            ucsHexFile hex = new ucsHexFile();

            hex.loadFromFile(file);

            // The type-04 record gives an upper part of 0001 and the data offset is 0000, so the
            // byte address is 0x10000; the asserted word address 0x008000 is half of that, and the
            // record at offset 0x10 lands at 0x008008.
            Assert.Equal(new[] { "008000", "008008" }, hex.Record.Select(r => r.Address));
            // Each four-byte group in the data is read low byte first into a 24-bit word, and its
            // fourth byte is dropped: the bytes 56 34 12 00 become "123456".
            Assert.Equal(new[] { "123456", "789ABC", "BCDEF0", "112233" }, hex.Record[0].Data);
            Assert.Equal("445566 778899 AABBCC DDEEFF", hex.Record[1].DispData);
            Assert.Equal("F80000", hex.Config.Single().Address);
            Assert.Equal(new[] { "80000F", "7F0007" }, hex.Config[0].Data);
            // Only the line without a colon is counted, in ErrorArrayFormat; every other error
            // counter stays at zero.
            Assert.Equal(1, hex.ErrorArrayFormat);
            Assert.Equal(0, hex.ErrorArrayLength + hex.ErrorDataLenght + hex.ErrorRecordType + hex.ErrorUpperMem);
        }

        [Fact]
        public void LoadFromFileCountsShortLinesAndBadRecords()
        {
            // The counters below add up to one for each of the five lines, and none of the lines
            // yields a data record.
            File.WriteAllLines(file, new[] { ":0000", ":0300000000000000", ":1000000056341200", ":0400000400010000F7", ":020000070000F7" });
            ucsHexFile hex = new ucsHexFile();

            hex.loadFromFile(file);

            Assert.Equal(2, hex.ErrorArrayLength);
            Assert.Equal(1, hex.ErrorDataLenght);
            Assert.Equal(1, hex.ErrorUpperMem);
            Assert.Equal(1, hex.ErrorRecordType);
            Assert.Empty(hex.Record);
        }

        [Fact]
        public void NormalizedDiskFileFeedsTheUploadInBootloaderOrder()
        {
            File.WriteAllLines(file, HexLines);
            ucsHexFolder folder = new ucsHexFolder();

            // LoadNormalizedDiskFile returns true and fills a complete image, not only the
            // addresses named in the file.
            Assert.True(folder.LoadNormalizedDiskFile(file));
            ucsHexFile disk = folder.DiskFile;

            Assert.Equal(11008, disk.Record.Count);
            // Each record spans eight address units, so the words at address 0x8000 sit in record
            // 0x8000 / 8.
            Assert.Equal("123456 789ABC BCDEF0 112233", disk.Record[0x8000 / 8].DispData);
            Assert.Equal("DDEEFF", disk.Record[0x8008 / 8].Data[3]);
            // Configuration words that the file does not name stay as "xxxxxx", which marks a
            // blank word.
            Assert.Equal(new[] { "80000F", "7F0007", "xxxxxx", "xxxxxx" }, disk.Config[0].Data);

            disk.CurrentAddress = 0;
            // Address 0 lies in a part of the image the file never named, so the page is blank and
            // the word is sent as erased memory, "FFFFFF".
            Assert.True(disk.pageBlank());
            Assert.Equal("FFFFFF", disk.TransmitData());
            disk.CurrentAddress = 0x7C08;
            // 0x7C08 is below the first loaded word 0x8000, yet it is not blank, so pageBlank
            // looks beyond the word at CurrentAddress.
            Assert.False(disk.pageBlank());

            disk.CurrentAddress = 0x8002;
            // Each word takes two address units, so 0x8002 selects the record's second word.
            Assert.Equal("BC9A78", disk.TransmitData());
            // The same address is shown in two byte orders, and TransmitAddress uses the
            // big-endian one.
            Assert.Equal("028000", disk.BigEndianCurrentAddress);
            Assert.Equal("028000", disk.TransmitAddress);
            Assert.Equal("008002", disk.LittleEndianCurrentAddress);
            disk.CurrentAddress = 0xF80002;
            // Configuration addresses also step by two: 0xF80002 selects the second word of the
            // configuration entry loaded from 0xF80000.
            Assert.Equal("07007F", disk.TransmitConfigData());
        }

        [Fact]
        public void StoreToFileWritesAnIntelHexFileThatLoadsBack()
        {
            ucsHexFile image = new ucsHexFile();
            image.generateBlankFile();
            // Each word is set to its own index, i * 4 + j, so a word that is moved or dropped on
            // the round trip changes the comparison; for example, Record[1].Data[2] holds
            // "000006".
            for (int i = 0; i < image.Record.Count; i++)
                for (int j = 0; j < 4; j++)
                    image.Record[i].Data[j] = Utils.IntToHex24(i * 4 + j);

            image.storeToFile(file);
            string[] lines = File.ReadAllLines(file);
            ucsHexFile hex = new ucsHexFile();
            hex.loadFromFile(file);

            Assert.Equal(0, hex.ErrorArrayLength + hex.ErrorArrayFormat + hex.ErrorDataLenght + hex.ErrorRecordType + hex.ErrorUpperMem);
            Assert.Equal(image.Record.Select(r => r.Address + string.Join(" ", r.Data)), hex.Record.Select(r => r.Address + r.DispData));
            // Characters 7–8 of a line hold the record type. The extended-address records must
            // step through the upper parts 0000, 0001 and 0002 in that order. The substring ends
            // before the checksum.
            Assert.Equal(new[] { ":020000040000", ":020000040001", ":020000040002" },
                lines.Where(l => l.Substring(7, 2) == "04").Select(l => l.Substring(0, 13)));
            // This is the Intel HEX checksum rule: all bytes after the colon, the checksum
            // included, must sum to 0 modulo 256.
            Assert.All(lines, l => Assert.Equal(0, Utils.HexToByte(l.Substring(1)).Sum(b => b) % 256));
            Assert.Equal(":00000001FF", lines.Last());

            // a blank word is written as erased memory, to the file just read
            image.Record[1].Data[2] = "xxxxxx";
            image.storeToFile(file);
            // Clear empties the loaded image first, so the second load is not added to the records
            // of the first.
            hex.Clear();
            hex.loadFromFile(file);
            // Words 4, 5 and 7 keep their index values, and the blank word 6 comes back as
            // "FFFFFF".
            Assert.Equal("000004 000005 FFFFFF 000007", hex.Record[1].DispData);
            Assert.All(File.ReadAllLines(file), l => Assert.Equal(0, Utils.HexToByte(l.Substring(1)).Sum(b => b) % 256));
        }

        [Fact]
        public void CompareChipToFileMarksDifferencesAndBlankFileWords()
        {
            ucsHexFolder folder = new ucsHexFolder();
            folder.DiskFile.generateBlankFile();
            folder.ChipFile.generateBlankFile();
            SetWords(folder.DiskFile.Record[5], "ABCDEF", "111111", "xxxxxx");
            SetWords(folder.ChipFile.Record[5], "abcdef", "222222", "333333");
            SetWords(folder.DiskFile.Config[1], "xxxxxx", "111111", "444444");
            SetWords(folder.ChipFile.Config[1], "abcdef", "222222", "444444");

            // In the record comparison, matching words (case ignored) show the disk value,
            // differing words show dashes, a blank disk word shows "zzzzzz", and a word blank on
            // both sides stays "xxxxxx".
            folder.CompareChipToFile();
            Assert.Equal(11008, folder.CompareFile.Record.Count);
            Assert.Equal("ABCDEF ------ zzzzzz xxxxxx", folder.CompareFile.Record[5].DispData);

            folder.CompareChipToFileConfiguration();
            Assert.Equal(6, folder.CompareFile.Config.Count);
            // The configuration comparison follows other rules: a blank disk word shows the chip
            // word in upper case, a differing word shows the disk word, and a matching word shows
            // the shared value.
            Assert.Equal("ABCDEF 111111 444444 xxxxxx", folder.CompareFile.Config[1].DispData);
        }

        /// <summary>
        /// Sets only the leading words, so the rest keep the values that generateBlankFile gave
        /// them.
        /// </summary>
        static void SetWords(ucsHexField hf, params string[] words)
        {
            for (int i = 0; i < words.Length; i++)
                hf.Data[i] = words[i];
        }

        [Fact]
        public void StatusListsPutTheNewestBootStatusFirstAndReplaceTheLastUploadStatus()
        {
            ucsHexFolder folder = new ucsHexFolder();

            folder.NewStatus("Boot", "0%");
            folder.NewStatus("Erase", "50%");
            folder.NewUploadStatus("Page 1", "100%");
            folder.NewUploadStatus("Page 2", "10%");
            folder.UpdateUloadStatus("20%");

            // NewStatus puts each entry at the front of BootStatus, so the newest comes first.
            Assert.Equal(new[] { "Erase", "Boot" }, folder.BootStatus.Select(s => s.State));
            // NewUploadStatus appends, and UpdateUloadStatus changes only the progress of the last
            // entry.
            Assert.Equal(new[] { "Page 1:100%", "Page 2:20%" }, folder.UploadStatus.Select(s => s.State + ":" + s.Progress));
        }

        [Fact]
        public void UploadLogIsSavedAndReadBack()
        {
            ucUploadLog log = new ucUploadLog();
            log.myHistory.Uploads.Add(new ucUpload { CurrentVersion = "1.0", UpdatedVersion = "1.1", Date = "2026-12-01", Time = "09:30", User = "tech", Mode = "Normal" });
            log.myHistory.Uploads.Add(new ucUpload { CurrentVersion = "1.1", UpdatedVersion = "1.2", Date = "2026-12-10", Time = "14:05", User = "lab", Mode = "Boot" });

            log.SerializeActiveStageToFile(file);
            ucUploadLog read = new ucUploadLog();
            read.DeserializeFileToActiveStage(file);
            // Saving and loading a second time shows that a log read from disk saves again in a
            // form that reads back the same.
            read.SerializeActiveStageToFile(file);
            read.DeserializeFileToActiveStage(file);

            Assert.Equal(new[] { "1.0>1.1 2026-12-01 09:30 tech Normal", "1.1>1.2 2026-12-10 14:05 lab Boot" },
                read.myHistory.Uploads.Select(u => u.CurrentVersion + ">" + u.UpdatedVersion + " " + u.Date + " " + u.Time + " " + u.User + " " + u.Mode));
        }

        [Fact]
        public void HexHelpersConvertNumbers()
        {
            // The checksum is the two's complement of the byte sum, in lower case:
            // 02+00+00+04+00+01 is 7, and 0x100 − 7 is 0xF9.
            Assert.Equal("f9", Utils.HexFileCRC("020000040001"));
            Assert.Equal("4E", Utils.HexFileCRC("100010006655440099887700CCBBAA00FFEEDD00").ToUpper());
            Assert.Equal(0xF80000, Utils.HexToInt("F80000"));
            // HexToInt16 reads the value as a signed 16-bit number, so "FFFF" is −1.
            Assert.Equal(-1, Utils.HexToInt16("FFFF"));
            Assert.Equal("001A", Utils.IntToHex16(0x1A));
            Assert.Equal("00001A", Utils.IntToHex24(0x1A));
            Assert.Equal("0001001A", Utils.IntToHex(0x1001A, 8));
            // ByteToHex leaves a space after every byte, and HexToByte accepts the spaced form.
            Assert.Equal("0A FF ", Utils.ByteToHex(new byte[] { 0x0A, 0xFF }));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, Utils.HexToByte("0A FF"));
            Assert.Equal(0xAB, Utils.HexToByte8("AB"));
            Assert.Equal("0a", Utils.Byte8ToHex(0x0A));
        }

        [Fact]
        public void AsciiHelpersConvertTextAndFillLists()
        {
            Assert.Equal("A", Utils.convTwoHexToOneAcii("41"));
            // These results are kept as the code gives them: convTwoHexToOneAcii gives "@" for
            // "7A" and for three-digit input, while convTwoHexToOneAcii2 gives "z".
            Assert.Equal("@", Utils.convTwoHexToOneAcii("7A"));
            Assert.Equal("@", Utils.convTwoHexToOneAcii("410"));
            Assert.Equal("z", Utils.convTwoHexToOneAcii2("7A"));
            Assert.Equal("1VER?", Utils.ByteArrayToString(Utils.StrToByteArray("1VER?")));
            // FormattedByteArray puts "g" before the text and a carriage return after it.
            Assert.Equal(Utils.StrToByteArray("gAB\r"), Utils.FormattedByteArray("AB"));

            ObservableCollection<string> hv = new ObservableCollection<string>();
            Utils.populateHexArray(hv, 3);
            Utils.populateDecArray(hv, 3);
            Utils.populateDecArray(hv, 3, "Axis ");
            // The populate helpers append without clearing. The hex list runs from 00 to count−1,
            // and the decimal list from 1 to count−1, with the optional prefix in front.
            Assert.Equal(new[] { "00", "01", "02", "1", "2", "Axis 1", "Axis 2" }, hv);

            double d = Utils.NextDouble(1.0, 2.0);
            Assert.InRange(d, 1.0, 2.0);
        }
    }
}
