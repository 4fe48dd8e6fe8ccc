/*
 * Sends key presses to the device over serial. Each method writes one fixed hex frame for a single
 * key (OK, up, down, back, menu OK, menu back) through SerialSendHex and returns without waiting
 * for a reply. The six frame strings share their first eighteen hex digits and differ only in the
 * rest, so each key needs its own complete string.
 */
using ChipApp.Model;

namespace ChipApp.Pages
{
    public class KeyOperation
    {
        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="so"></param>
        public static void Key_Ok(SerialOperation so)
        {
            string sendstr = "5973654368697000a10100a2";

            so.SerialSendHex(sendstr);

        }

        /// <summary>
        /// 上
        /// </summary>
        /// <param name="so"></param>
        public static void Key_Up(SerialOperation so)
        {
            string sendstr = "5973654368697000a10200a3";

            so.SerialSendHex(sendstr);
        }

        /// <summary>
        /// 下
        /// </summary>
        /// <param name="so"></param>
        public static void Key_Down(SerialOperation so)
        {
            string sendstr = "5973654368697000a10300a4";

            so.SerialSendHex(sendstr);

        }

        /// <summary>
        /// 返回
        /// </summary>
        /// <param name="so"></param>
        public static void Key_Esc(SerialOperation so)
        {
            string sendstr = "5973654368697000a10400a5";

            so.SerialSendHex(sendstr);

        }

        /// <summary>
        /// 菜单确定
        /// </summary>
        /// <param name="so"></param>
        public static void Key_MenuOk(SerialOperation so)
        {
            // Menu OK and menu back send their own frames, separate from the plain OK and back
            // frames above.
            string sendstr = "5973654368697000a11100b2";

            so.SerialSendHex(sendstr);

        }

        /// <summary>
        /// 菜单返回
        /// </summary>
        /// <param name="so"></param>
        public static void Key_MenuEsc(SerialOperation so)
        {
            string sendstr = "5973654368697000a11400b5";

            so.SerialSendHex(sendstr);

        }

    }
}
