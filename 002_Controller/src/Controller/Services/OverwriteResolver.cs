/*
 * Callback type that takes an OverwritePromptContext and returns the chosen OverwriteChoice.
 */
namespace Controller.Services
{
    public delegate OverwriteChoice OverwriteResolver(OverwritePromptContext context);
}
