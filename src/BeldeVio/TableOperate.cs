using System.Collections.Generic;

namespace BeldeVio
{
    /// <summary>
    /// The tables registered by the call page, addressed by their index in the list, and the add
    /// state in which received ids are shown for a new table.
    /// </summary>
    public static class TableOperate
    {
        static List<Table> tableList = new List<Table>();
        static bool addStatue = false;

        public static int newEditTable(int callId, int responseId, string tableId, int timeOutToYellow, int timeOutToRed)
        {
            tableList.Add(new Table(callId, responseId, tableId, timeOutToYellow, timeOutToRed));
            return tableList.Count - 1;
        }

        public static int newEditTable()
        {
            tableList.Add(new Table());
            return tableList.Count - 1;
        }

        public static int getTableListIndex(string tableId)
        {
            return tableList.FindIndex(t => t.getTableId() == tableId);
        }

        public static void deleteTable(int index)
        {
            tableList.RemoveAt(index);
        }

        /// <summary>
        /// id is the key code 0 to 15; it goes into the low 4 bits of the table's call id.
        /// </summary>
        public static bool addServer(int indexList, int id, string type)
        {
            return tableList[indexList].addServerType(tableList[indexList].getCallId() | id, type);
        }

        public static string getServer(int indexList, int indexKey)
        {
            return tableList[indexList].getServerType(indexKey);
        }

        public static bool deleteServer(int indexList, int indexKey)
        {
            return tableList[indexList].deleteServerType(indexKey);
        }

        public static void setCallId(int index, int id)
        {
            tableList[index].setCallId(id);
        }

        public static void setResponseId(int index, int id)
        {
            tableList[index].setResponseId(id);
        }

        public static void setTableId(int index, string id)
        {
            tableList[index].setTableId(id);
        }

        public static void setTimeOutToYellow(int index, int time)
        {
            tableList[index].setTimeOutToYellow(time);
        }

        public static void setTimeOutToRed(int index, int time)
        {
            tableList[index].setTimeOutToRed(time);
        }

        public static void setWaiterName(int index, string name)
        {
            tableList[index].setWaiterName(name);
        }

        public static void setAddStatue()
        {
            addStatue = true;
        }

        public static void exitAddStatue()
        {
            addStatue = false;
        }

        public static bool getAddStatue()
        {
            return addStatue;
        }

        /// <summary>
        /// Hands the id to every table and returns the indexes of those that took it as a call or a
        /// response.
        /// </summary>
        public static List<int> checkId(int id)
        {
            List<int> found = new List<int>();
            for (int i = 0; i < tableList.Count; i++)
            {
                if (tableList[i].checkId(id))
                {
                    found.Add(i);
                }
            }
            return found;
        }

        public static bool getCallStatue(int index)
        {
            return tableList[index].getCallStatue();
        }

        public static string getTableId(int index)
        {
            return tableList[index].getTableId();
        }
    }
}
