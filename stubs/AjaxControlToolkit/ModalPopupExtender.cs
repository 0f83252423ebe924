// Stand-in for the AjaxControlToolkit's ModalPopupExtender: the toolkit is not served by the package
// registry. No script, no overlay: the popup control is rendered only in a response where Show() was
// called, and hidden in every other one.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool shown;

        public string PopupControlID { get; set; }

        public void Show()
        {
            shown = true;
        }

        // Visible is set here, late, so that the popup keeps the state of the response before while a
        // button inside it posts back.
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            NamingContainer.FindControl(PopupControlID).Visible = shown;
        }
    }
}
