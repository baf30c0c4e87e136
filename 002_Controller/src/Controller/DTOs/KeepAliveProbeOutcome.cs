/*
 * Holds a bool AnyFailure and four status strings for the precheck and three probes, all as public
 * fields.
 */
namespace Controller.DTOs
{
	public class KeepAliveProbeOutcome
	{
		public bool AnyFailure;

		public string PrecheckStatus;

		public string CompProbeStatus;

		public string FyProbeStatus;

		public string ComProbeStatus;
	}
}
