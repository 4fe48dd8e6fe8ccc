/*
 * Drives the call view through a Form2 by running lines on its page, and checks page storage,
 * table editing, and how a received frame either calls a table or fills in a new id. Tables sit in
 * the static TableOperate list that all tests share, so indexes are looked up by table id rather
 * than assumed.
 */
using BeldeVio;
using ChipApp.Pages;
using Xunit;

namespace ChipApp.Tests
{
    public class CallPageTests
    {
        [Fact]
        public void StorageKeepsAValue()
        {
            Form2 call = Pages.CallWindow();
            call.Run("AddStorage('waiter', 'Li')");

            Assert.Equal("Li", call.Run("GetStorage('waiter')"));
            Assert.Equal("", call.Run("GetStorage('other')"));
        }

        [Fact]
        public void TablesAreAddedEditedAndDeleted()
        {
            Form2 call = Pages.CallWindow();
            // The test expects EditTable to give the table a first type, type1; deleting index 0
            // then moves the added water type to index 0.
            call.Run("EditTable('4660', '7', 'E1')");
            int edited = TableOperate.getTableListIndex("E1");
            Assert.Equal("type1", call.Run($"GetServer({edited}, 0)"));
            Assert.Equal(true, call.Run($"AddServer({edited}, 3, 'water')"));
            Assert.Equal(true, call.Run($"DeleteServer({edited}, 0)"));
            Assert.Equal("water", call.Run($"GetServer({edited}, 0)"));

            // Quoted arguments pick string parameters and bare ones numeric parameters, so
            // DeleteTable('E2') and DeleteTable(slot) reach differently typed page functions.
            call.Run("AddTable(13107, 5, 'E2')");
            Assert.True(TableOperate.getTableListIndex("E2") > edited);
            call.Run("DeleteTable('E2')");
            Assert.Equal(-1, TableOperate.getTableListIndex("E2"));

            int slot = (int)call.Run("EditTableIndex()");
            Assert.Equal(true, call.Run($"SetTableId({slot}, 'E3')"));
            call.Run($"DeleteTable({slot})");
            Assert.Equal(-1, TableOperate.getTableListIndex("E3"));
        }

        [Fact]
        public void RfFrameCallsTheTableOrFillsTheNewId()
        {
            Form2 call = Pages.CallWindow();
            call.Run("ConnectRf()");
            call.Run("EditTable('1193040', '7', 'R1')");
            int table = TableOperate.getTableListIndex("R1");
            SerialOperation port = Pages.Field<SerialOperation>(call, "so");

            // Call id 1193040 is 0x123450, and the frame's last three bytes give 0x123452, which
            // differs only in the low four bits, so the page clicks that table.
            Pages.Reply(port, 0x9A, 0x00, 0x01, 0x9A, 0x06, 0x00, 0x00, 0x00, 0x12, 0x34, 0x52);
            Assert.True(Pages.Sent($"click('{table}');"));

            call.Run("SetAddStatue()");
            // In add state the id 0x007701, that is 30465, goes to the view as a new id.
            Pages.Reply(port, 0x9A, 0x00, 0x01, 0x9A, 0x06, 0x00, 0x00, 0x00, 0x00, 0x77, 0x01);
            Assert.True(Pages.Sent("getId('30465');"));
            call.Run("ExitAddStatue()");
        }
    }
}
