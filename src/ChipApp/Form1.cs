using DSkin.Forms;

namespace ChipApp
{
    /// <summary>
    /// Start window hosting index.html; closing it ends the program.
    /// </summary>
    public class Form1 : MiniBlinkForm
    {
        public Form1(string url) : base(url)
        {
        }

        public void CloseForm()
        {
            Close();
        }
    }
}
