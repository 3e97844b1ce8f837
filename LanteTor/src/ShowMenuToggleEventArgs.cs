/*
 * Event data that carries whether the menu should be shown, set once in the constructor.
 */
using Xamarin.Forms;

namespace LanteTor
{
    public class ShowMenuToggleEventArgs : System.EventArgs
    {
        public bool ShowMenu { get; set; }

        public ShowMenuToggleEventArgs(bool bShow)
        {
            ShowMenu = bShow;
        }
    }
}
