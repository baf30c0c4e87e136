/*
 * Callback type that shows a message under a title and returns nothing.
 */
namespace Controller.Services
{
    public delegate void ShowMessageCallback(string title, string message);
}
