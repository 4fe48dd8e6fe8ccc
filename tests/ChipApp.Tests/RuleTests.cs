/*
 * Unit checks of the rules beneath the pages. They cover how a Table accepts calls, responses and
 * service types, and how TableOperate searches all tables. They also cover SerialOpen on a missing
 * port, NumToChar's range, which extensions ExcelHelper writes, and JsonUtil on null and empty
 * input.
 */
using BeldeVio;
using ChipApp.Model;
using ChipApp.Pages;
using ChipApp.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace ChipApp.Tests
{
    public class RuleTests
    {
        [Fact]
        public void TableTakesACallOnceUntilItsExactResponse()
        {
            // A call compares only the bits above the low four, so 0x12345A matches call id
            // 0x123457 and 0x133450 does not; while called, further calls are refused, and only
            // the exact response 0x200 clears the state.
            Table table = new Table(0x123457, 0x200, "T1", 20, 45);

            Assert.False(table.checkId(0x133450));
            Assert.True(table.checkId(0x12345A));
            Assert.True(table.getCallStatue());
            Assert.False(table.checkId(0x123451));
            Assert.False(table.checkId(0x201));
            Assert.True(table.checkId(0x200));
            Assert.False(table.getCallStatue());
            Assert.True(table.checkId(0x123451));
        }

        [Fact]
        public void TableServiceTypesAreUniqueByNameAndCode()
        {
            Table table = new Table(0x123450, 0x200, "T1", 20, 45);

            // Each code and each name may be used once, and a code must share the call id's bits
            // above the low four, so 0x223453 fails.
            Assert.True(table.addServerType(0x123451, "water"));
            Assert.False(table.addServerType(0x123451, "bill"));
            Assert.False(table.addServerType(0x123452, "water"));
            Assert.False(table.addServerType(0x223453, "menu"));
            Assert.True(table.addServerType(0x123452, "bill"));
            Assert.Equal("bill", table.getServerType(1));
        }

        [Fact]
        public void CheckIdReturnsEveryTableThatTookTheId()
        {
            // The first checkId leaves C1 and C2 in call state; the exact response 0x301 then
            // matches C2 alone.
            int first = TableOperate.newEditTable(0x654320, 0x300, "C1", 20, 45);
            int second = TableOperate.newEditTable(0x654320, 0x301, "C2", 20, 45);
            int other = TableOperate.newEditTable(0x754320, 0x302, "C3", 20, 45);

            Assert.Equal(new List<int> { first, second }, TableOperate.checkId(0x654321));
            Assert.Equal(new List<int> { second }, TableOperate.checkId(0x301));
            Assert.Equal(new List<int> { other }, TableOperate.checkId(0x754329));
        }

        [Fact]
        public void SerialOpenReportsAPortThatDidNotOpen()
        {
            // A port that fails to open gives false rather than an exception; the second line
            // needs at least one serial port on the machine.
            Assert.False(new SerialOperation().SerialOpen("/dev/ttyChipAppMissing"));
            Assert.True(new SerialOperation().SerialOpen(Pages.Port));
        }

        [Fact]
        public void NumToCharConvertsOnlyItsRange()
        {
            // 48, 122 and 32 convert, while 47 and 123 return a fixed message instead of throwing.
            Assert.Equal("0", ServiceAndRecord.NumToChar(48));
            Assert.Equal("z", ServiceAndRecord.NumToChar(122));
            Assert.Equal(" ", ServiceAndRecord.NumToChar(32));
            Assert.Equal("数字不在转换范围内", ServiceAndRecord.NumToChar(47));
            Assert.Equal("数字不在转换范围内", ServiceAndRecord.NumToChar(123));
        }

        [Theory]
        [InlineData(".xls", true, false)]
        [InlineData(".xlsx", true, false)]
        [InlineData(".csv", false, false)]
        [InlineData(".xls", true, true)]
        public void ExcelHelperWritesOnlyWorkbooks(string extension, bool written, bool bareName)
        {
            DataTable data = new DataTable();
            data.Columns.Add("No.");
            data.Rows.Add("0001");
            string file = Guid.NewGuid() + extension;
            if (!bareName) file = Path.Combine(Path.GetTempPath(), file);
            string succeeded = null;
            ExcelHelper excel = new ExcelHelper(file, data);
            excel.ExportSuccess += msg => succeeded = msg;

            excel.DataTableToExcel();

            Assert.Equal(written, File.Exists(file));
            Assert.Equal(written ? "导出成功" : null, succeeded);
            // File.Delete does not throw for an absent file, so the unwritten .csv case also ends
            // cleanly.
            File.Delete(file);
        }

        [Fact]
        public void JsonUtilTurnsNullAndEmptyIntoDefaults()
        {
            Assert.Equal(string.Empty, JsonUtil.ToJSON(null));
            Assert.NotNull("".ToObjFromJSON<V_ProductInfo>());
            Assert.NotNull(((string)null).ToObjFromJSON<V_ProductInfo>());
        }
    }
}
