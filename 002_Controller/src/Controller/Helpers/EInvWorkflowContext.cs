using Controller.DTOs;

namespace Controller.Helpers
{
    public enum EInvWorkflowState
    {
        Idle,
        EditMode
    }

    /// <summary>
    /// State of one e-invoice generation workflow, kept in GlobalVars.ActiveEInvWorkflow.
    /// </summary>
    public class EInvWorkflowContext
    {
        public EInvWorkflowState State { get; set; }
        public RepOptionsDTO EditRepOpt { get; set; }
    }
}
