/*
 * Script-facing page behind callpage.html. Its [JSFunction] methods let the page keep key/value
 * strings, create and edit call tables in the static TableOperate store, and open the RF serial
 * link. ConnectRf opens the port chosen on the start page. Each received frame is drained, checked
 * and turned into a 32-bit id, then handed to dataOperation on a pool thread, which finds the
 * tables registered for that id and drives the page on the UI thread. Tables are addressed by list
 * index, and SetTableId keeps their ids unique.
 */
using ChipApp.Model;
using ChipApp.Utils;
using DSkin.DirectUI;
using DSkin.Forms;
using NLog;
using BeldeVio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ChipApp.Pages
{
    class callpage : MiniBlinkPage
    {
        SerialOperation so;
        bool IsFirstShowProd = true;
        Dictionary<string, string> Storage { get; set; } = new Dictionary<string, string>();
        int flag = 0;
        Logger logger = LogManager.GetCurrentClassLogger();
        public callpage()
        {
            Id = "wrapper";

        }

        [JSFunction]
        public void AddStorage(string key, string val)
        {
            // Dictionary.Add throws ArgumentException when the key is already stored, so each key
            // can be added only once.
            Storage.Add(key, val);
        }

        [JSFunction]
        public string GetStorage(string key)
        {
            string result = string.Empty;
            if (Storage.ContainsKey(key))
            {
                result = Storage[key];
            }

            return result;
        }

        [JSFunction]
        public void AddTable(int callid, int responseid, string tableid)
        {
            // Creates a table with 20 and 45 as its yellow and red timeouts, the same values
            // EditTable sets.
            TableOperate.newEditTable(callid, responseid, tableid, 20, 45);
        }

        [JSFunction]
        public void DeleteTable(string tableid)
        {
            int tableIndex = TableOperate.getTableListIndex(tableid);
            // A negative index means no table has this id, and nothing is deleted.
            if (tableIndex >= 0)
            {
                TableOperate.deleteTable(tableIndex);
            }
            else
            {
                //表未找到
            }
        }

        [JSFunction]
        public void DeleteTable(int indexList)
        {
            TableOperate.deleteTable(indexList);
        }

        [JSFunction]
        public int EditTableIndex()
        {
            return TableOperate.newEditTable();
        }

        //编辑一张表
        [JSFunction]
        public void EditTable(string callId, string responseId, string tableId)
        {
            // The new table index receives its timeouts, ids, a default waiter name and one
            // default service entry before it is named.
            int editTableIndex = EditTableIndex();

            SetTimeOutToYellow(editTableIndex, 20);
            SetTimeOutToRed(editTableIndex, 45);


            // Convert.ToInt32 throws FormatException on non-numeric text, before the table gets a
            // name.
            SetCallId(editTableIndex, Convert.ToInt32(callId));
            SetResponseId(editTableIndex, Convert.ToInt32(responseId));
            SetWaiterName(editTableIndex, "name");
            AddServer(editTableIndex, 0, "type1");


            // The name is set last; if it is a duplicate, the freshly built table is deleted so no
            // unnamed table remains.
            if (!SetTableId(editTableIndex, tableId))
            {
                DeleteTable(editTableIndex);
            }

            //退出表的状态
            ExitAddStatue();
        }

        //增加一个呼叫类型
        [JSFunction]
        public bool AddServer(int indexList, int id, string type)
        {
            return TableOperate.addServer(indexList, id, type);
        }

        //获取表中呼叫类型
        [JSFunction]
        public string GetServer(int indexList, int indexKey)
        {
            return TableOperate.getServer(indexList, indexKey);
        }

        //删除一个呼叫类型
        [JSFunction]
        public bool DeleteServer(int indexList, int indexKey)
        {
            return TableOperate.deleteServer(indexList, indexKey);
        }


        //设置表的呼叫ID
        [JSFunction]
        public void SetCallId(int indexList, int id)
        {
            TableOperate.setCallId(indexList, id);
        }

        //设置表的应答ID
        [JSFunction]
        public void SetResponseId(int indexList, int id)
        {
            TableOperate.setResponseId(indexList, id);
        }

        //设置表的名称
        [JSFunction]
        public bool SetTableId(int indexList, string tableName)
        {
            // A name already present in the table list shows a message box and leaves the table
            // unchanged.
            if (TableOperate.getTableListIndex(tableName) < 0)
            {
                TableOperate.setTableId(indexList, tableName);
                return true;
            }
            else
            {
                MessageBox.Show("重复");
                return false;
            }
        }

        [JSFunction]
        public void SetTimeOutToYellow(int indexList, int timeOut)
        {
            TableOperate.setTimeOutToYellow(indexList, timeOut);
        }


        [JSFunction]
        public void SetTimeOutToRed(int indexList, int timeOut)
        {
            TableOperate.setTimeOutToRed(indexList, timeOut);
        }


        #region ******************************* 启用RF应答


        [JSFunction]
        public void ConnectRf()
        {
            // Each call builds a fresh SerialOperation and replaces the one held in so.
            so = new SerialOperation();

            so.OnFinishNotify += So_OnFinishNotify;
            // The port comes from the owning Form2, so the owner must be a Form2 or the cast
            // throws.
            bool result = so.SerialOpen(((Form2)(OwnerForm)).Port, "9600");
            // The receive handler is attached only after a successful open; a failed open leaves
            // the page with no incoming data.
            if (result)
            {
                //接收回调初始化
                so.OnReceiveProductInfo += So_OnReceiveProductInfo;
            }

        }

        [JSFunction]
        public void SetWaiterName(int indexList, string name)
        {
            TableOperate.setWaiterName(indexList, name);
        }

        [JSFunction]
        public void SetAddStatue()
        {
            TableOperate.setAddStatue();
        }

        [JSFunction]
        public void ExitAddStatue()
        {
            TableOperate.exitAddStatue();
        }


        private void So_OnFinishNotify()
        {
        }

        private void So_OnReceiveProductInfo(SerialOperation ser)
        {
            int rfData;
            try
            {
                List<byte> RecieveBuffer = new List<byte>();
                // Everything queued so far is drained into a local buffer; bytes past the first 11
                // are never examined and are dropped.
                while (ser.resultBytes.Count > 0)
                {
                    var ok = ser.resultBytes.TryDequeue(out var value);
                    if (ok)
                    {
                        RecieveBuffer.Add(value);
                    }
                    else
                    {
                        //出队列失败
                    }
                }

                // A valid frame is at least 11 bytes: five fixed header bytes, two zero bytes and
                // a four-byte id.
                if (RecieveBuffer.Count >= 11)
                {

                    //应答
                    if (RecieveBuffer[0] == 0x9A && RecieveBuffer[1] == 0x00 &&
                        RecieveBuffer[2] == 0x01 && RecieveBuffer[3] == 0x9A && RecieveBuffer[4] == 0x06)
                    {
                        // Bytes 7 to 10 are read big-endian: 00 01 E2 40 gives 0x0001E240 =
                        // 123456, and a byte 7 of 0x80 or more yields a negative id.
                        if (RecieveBuffer[5] == 0x00 &&
                              RecieveBuffer[6] == 0x00)
                        {
                            //将RF应答的数据转化为整形
                            rfData = (RecieveBuffer[7] << 24) + (RecieveBuffer[8] << 16) +
                                        (RecieveBuffer[9] << 8) + RecieveBuffer[10];
                            // A zero id is dropped; any other id is processed on a pool thread, so
                            // the receive handler returns at once.
                            if (rfData != 0)
                            {
                                //数据传递
                                Task.Run(() => dataOperation(rfData));
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // An exception while parsing is only logged, and that frame is lost.
                logger.Error(ex.ToString());
            }
        }

        [JSFunction]
        public void ShowRfDate(int id)
        {
            string strId = id.ToString();
            InvokeJS($"getId('{strId}');");

        }


        void dataOperation(int data)
        {
            //应答数据处理
            //查找已经注册的表
            List<int> findList = TableOperate.checkId(data);
            for (int i = 0; i < findList.Count; i++)
            {
                //TableOperate表中找到的就添加呼出
                if (TableOperate.getCallStatue(findList[i]))
                {

                    // Tables in call state are clicked in the page by list index; InvokeJS goes
                    // through Invoke because this method runs on a pool thread.
                    String formIndex = findList[i].ToString();

                    //表格加载
                    Invoke(new Action(() =>
                    {
                        InvokeJS($"click('{formIndex}');");
                    }));
                }
                else//添加表或编辑删除表显示应答ID
                {
                    // Tables not in call state instead show their table id in a message box, one
                    // box per matching table.
                    MessageBox.Show("收到应答:" + TableOperate.getTableId(findList[i]));
                }
            }

            // In add state the id is also passed to the page, whether or not any table matched.
            if (TableOperate.getAddStatue())
            {
                Invoke(new Action(() =>
                {
                    //在增加添加状态的情况下只显示应答窗口
                    ShowRfDate(data);
                }));
            }


        }

        #endregion
    }
}
