namespace PxForms
{
    public partial class DeviceRegister
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
