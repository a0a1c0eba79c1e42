/*
 * Lists the states a work item's Status can hold; the port check sets Failed or Succeeded.
 */
namespace DongleSupportTool.UI.MVVM.Model
{
    public enum WorkItemStatus
    {
        Pending,
        IsBusy,
        UnexpectedError,
        Failed,
        Succeeded
    }
}
