/*
 * Contract for Enter on a report row: decide the action, run it, then run the option the user
 * picked.
 */
namespace Controller.Reports.OnEnterHandlers
{
    public interface IOnEnterHandler
    {
        OnEnterActionType ResolveAction(OnEnterContext context);
        OnEnterActionResult Execute(OnEnterContext context, OnEnterActionType actionType);
        OnEnterActionResult ExecuteChoice(OnEnterContext context, int choiceIndex);
    }
}
