/*
 * Lists the five answers a yes/no/all confirmation dialog returns.
 */
namespace CustomControls
{
    public enum YesNoAllDialogResult
    {
        Yes,
        YesToAll,
        No,
        NoToAll,
        Cancel
    }
}
