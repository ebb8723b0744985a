namespace RevenueCompanionSuite.Application.DTOs.Notification
{
    /// <summary>
    /// A module's configuration: enabled or not, and its operation type ("Direct" or one that
    /// waits for approval).
    /// </summary>
    public class ModuleConfigurationResponseDto
    {
        public bool IsEnabled { get; set; }
        public string OperationType { get; set; }
    }
}
