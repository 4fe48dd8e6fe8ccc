/*
 * Models one dining table in a call-button system. A call id with its low four bits cleared
 * identifies the table's buttons, and a separate response id marks a waiter's answer. A list maps
 * each button's low-nibble value to a service name. checkId drives the cycle: a matching call id
 * records the service and call time and sets hasCalled, and further presses are ignored until the
 * response id arrives. That response stamps the response time, calls saveRecord and clears the
 * call.
 */
using System.Collections.Generic;

namespace BeldeVio
{
    public class Table
    {
        /// <summary>
        /// Pairs a button's low four-bit value (0 to 15) with the service name shown for it.
        /// </summary>
        public struct serverTypeStruct
        {
            public int serverTypeValue;
            public string serverTypeName;
        }

        /// <summary>
        /// Holds a timestamp split into fields, filled from DateTime.Now when a call or response is
        /// recognised.
        /// </summary>
        public struct tableTimeStruct
        {
            public int year;
            public int month;
            public int day;
            public int hour;
            public int minute;
            public int sencond;
        }
        //桌号和座位号不要混淆，例如六人桌按照一号桌、二号桌来计数
        protected int callId { get; set; }
        protected int responseId { get; set; }
        protected string tableId { get; set; }
        protected int timeOutToYellow { get; set; }
        protected int timeOutToRed { get; set; }
        protected string serverTypeSum { get; set; } //最后呼叫服务的种类名称
        protected string waiterName { get; set; }   //应答服务人员的名称
        protected string serverType { get; set; }  //呼叫服务的种类名称
        public static int keyNum { get; set; }  //每个卓台的按钮数目
        protected bool hasCalled { get; set; } = false;
        protected List<serverTypeStruct> serverTypesList { get; set; } = new List<serverTypeStruct>();    //桌台所包含的服务种类
        /// <summary>
        /// Both timestamps start zeroed and keep their last values after a call is cleared.
        /// </summary>
        protected tableTimeStruct responseTime;
        protected tableTimeStruct callTime;



        public Table(int callId, int responseId, string tableId, int timeOutToYellow, int timeOutToRed)
        {
            // Keeps only bits 4 to 23, so 0x123457 is stored as 0x123450; the low nibble is left
            // for the button value.
            this.callId = callId & 0xfffff0;
            this.responseId = responseId;
            this.tableId = tableId;
            this.timeOutToYellow = timeOutToYellow;
            this.timeOutToRed = timeOutToRed;
        }

        public Table()
        {
            callId = 0;
            responseId = 0;
            tableId = "A001";
            timeOutToYellow = 20;
            timeOutToRed = 45;
            waiterName = null;
        }

        ~Table()
        {
        }

        public bool isCallId(int id)
        {
            // While a call is pending every further press is ignored, so the first call's service
            // and time are kept.
            if (hasCalled == true)
            {
                return false;
            }
            else if (id >> 4 == callId >> 4)
            {
                int i = 0;
                for (i = 0; i < serverTypesList.Count; i++)
                {
                    // With callId 0x123450, id 0x123453 matches the table and picks the service
                    // registered with value 3; if none is registered, serverType keeps its
                    // previous value but the call still counts.
                    if ((id & (0x0f)) == serverTypesList[i].serverTypeValue)
                    {
                        serverType = serverTypesList[i].serverTypeName;
                        break;
                    }
                }
                hasCalled = true;
                System.DateTime now = System.DateTime.Now;
                callTime.year = now.Year;
                callTime.month = now.Month;
                callTime.day = now.Day;
                callTime.hour = now.Hour;
                callTime.minute = now.Minute;
                callTime.sencond = now.Second;
                return true;
            }
            else
                return false;
        }

        public bool isResponseId(int id)
        {
            // A response is accepted only while a call is pending and must equal responseId
            // exactly, with no masking.
            if (id == responseId && hasCalled)
            {
                System.DateTime now = System.DateTime.Now;
                responseTime.year = now.Year;
                responseTime.month = now.Month;
                responseTime.day = now.Day;
                responseTime.hour = now.Hour;
                responseTime.minute = now.Minute;
                responseTime.sencond = now.Second;
                saveRecord();
                hasCalled = false;
                // Clearing the state lets the next press register a new call.
                serverType = null;
                return true;
            }
            else
                return false;
        }
        public bool checkId(int id)
        {
            // Call matching runs first, so when no call is pending an id that fits both the call
            // pattern and responseId is taken as a call.
            if (isCallId(id))
            {
                return true;
            }
            else if (isResponseId(id))
            {
                return true;
            }
            else
                return false;
        }

        public bool setTableId(string id= "A001")
        {
            tableId = id;
            return true;
        }
        public string getTableId()
        {
            return tableId;
        }
        public bool setCallId(int id)
        {
            // Applies the same mask as the constructor, so later matching uses bits 4 to 23 only.
            callId = id & 0xfffff0;
            return true;
        }
        public int getCallId()
        {
            return callId;
        }
        public bool setResponseId(int id)
        {
            responseId = id;
            return true;
        }
        public int getResponseId()
        {
            return responseId;
        }
        public bool setTimeOutToYellow(int time)
        {
            timeOutToYellow = time;
            return true;
        }
        public int getTimeOutToYellow()
        {
            return timeOutToYellow;
        }
        public bool setTimeOutToRed(int time)
        {
            timeOutToRed = time;
            return true;
        }
        public int getTimeOutToRed()
        {
            return timeOutToRed;
        }
        public bool getCallStatue()
        {
            return hasCalled;
        }
        private void saveRecord()
        {
            
        }
        public bool addServerType(int id, string name)
        {
            serverTypeStruct serverType;
            // Only ids in this table's call range are accepted, keeping the list consistent with
            // what isCallId matches.
            if (id >> 4 == callId >> 4)
            {
                for(int i = 0; i < serverTypesList.Count; i++)
                {
                    // Rejects a second entry with the same name or the same button value, so each
                    // value maps to one name.
                    if(serverTypesList[i].serverTypeName.Equals( name) || serverTypesList[i].serverTypeValue == (id & 0x0f))
                    {
                        return false;
                    }
                }
                serverType.serverTypeValue = id & 0x0f;
                serverType.serverTypeName = name;
                serverTypesList.Add(serverType);
                // keyNum is static, so it holds the count of whichever table last added a type.
                keyNum = serverTypesList.Count;
                return true;
            }
            else
                return false;
        }
        public bool deleteServerType(int index)
        {           
            // An index outside the list throws ArgumentOutOfRangeException from the indexer;
            // because entries are unique, Remove drops exactly that entry.
            serverTypesList.Remove(serverTypesList[index]);
            return true;
        }
        public string getServerType(int index)
        {
            return serverTypesList[index].serverTypeName;
        }
        public bool setWaiterName(string name)
        {
            waiterName = name;
            return true;
        }
        public string getWaiterName()
        {
            return waiterName;
        }
    }
}
