using DSkin.Forms;
using System.Windows.Forms;

namespace ChipApp
{
    /// <summary>
    /// Main window hosting callpage.html and mainpage.html for the receiver on Port.
    /// </summary>
    public class Form2 : MiniBlinkForm
    {
        public Form2(string url) : base(url)
        {
        }

        public string Port { get; set; }

        public void CloseForm()
        {
            // The start window is only hidden by now, so the whole program ends here.
            Application.Exit();
        }
    }
}
