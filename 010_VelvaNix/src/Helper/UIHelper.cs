namespace VelvaNix.Helper
{
    /// <summary>
    /// Shows the wait cursor until the UI is idle again: the same helper as 006's.
    /// </summary>
    public static class UIHelper
    {
        public static void SetBusyState() => SELROVIA.License.Manager.Helper.UIHelper.SetBusyState();
    }
}
