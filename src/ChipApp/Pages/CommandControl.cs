/*
 * Sends fixed device commands over a SerialOperation, each method writing one constant hex frame
 * through SerialSendHex. Two commands first check shared state and show a message box instead of
 * sending. Reading records needs ServiceAndRecord.ServiceTypeList to be non-empty. Reading service
 * types needs Product.name to differ from "- - - -". Together these guards set a call order:
 * product info, then types, then records.
 */
using ChipApp.Model;
using DSkin.Forms;
using NLog;
using System.Windows.Forms;

namespace ChipApp.Pages
{
    public class CommandControl
    {
        static Logger logger = LogManager.GetCurrentClassLogger();

        public static void Reboot(SerialOperation so)
        {
            string sendstr = "597365436869700001000001";

            so.SerialSendHex(sendstr);
        }

        public static void FactoryRestor(SerialOperation so)
        {
            string sendstr = "597365436869700002000002";

            so.SerialSendHex(sendstr);
        }


        /// <summary>
        /// 获取记录
        /// </summary>
        public static void ReadRecordingInfo(SerialOperation so)
        {
            // An empty type list blocks the request, so service types must have been read before
            // records.
            if (ServiceAndRecord.ServiceTypeList.Count == 0)
            {
                MessageBox.Show("未检测到类型数据");
                return;
            }
            logger.Info("发送【获取记录】指令");
            string sendstr = "597365436869700004000004";

            so.SerialSendHex(sendstr);
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <param name="so"></param>
        public static void ReadServerType(SerialOperation so)
        {
            // While Product.name still holds the placeholder text, the request is blocked until
            // product info has been read.
            if (Product.name == "- - - -")
            {
                MessageBox.Show("请先获取产品信息", "错误提示");
                return;
            }
            string sendstr = "597365436869700003000003";

            so.SerialSendHex(sendstr);
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        /// <param name="so"></param>
        public static void DeletConfigInfo(SerialOperation so)
        {
            string sendstr = "597365436869700005000005";

            so.SerialSendHex(sendstr);
        }

        public static void DeletRecordingInfo(SerialOperation so)
        {
            string sendstr = "597365436869700006000006";

            so.SerialSendHex(sendstr);
        }
    }
}
