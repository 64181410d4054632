/*
 * Stand-in for the outside control library IPAddressControlLib: a text box that takes a dotted
 * IPv4 address, typed as digits and dots, and hands it on as Text.
 */
using System.Windows.Forms;

namespace IPAddressControlLib
{
    public class IPAddressControl : TextBox
    {
        /// <summary>
        /// Whether Tab moves inside the control; this single-field stand-in has nowhere to move.
        /// </summary>
        public bool AllowInternalTab { get; set; }

        /// <summary>
        /// Whether the height follows the font.
        /// </summary>
        public bool AutoHeight
        {
            get { return AutoSize; }
            set { AutoSize = value; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
