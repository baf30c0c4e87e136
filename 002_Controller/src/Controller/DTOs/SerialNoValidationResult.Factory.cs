namespace Controller.DTOs
{
    public partial class SerialNoValidationResult
    {
        /// <summary>A failed check with its message and kind.</summary>
        public static SerialNoValidationResult Error(string message, SerialNoValidationType type)
            => new SerialNoValidationResult { Success = false, Message = message, Type = type };
    }
}
