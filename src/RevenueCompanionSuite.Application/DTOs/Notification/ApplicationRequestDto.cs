namespace RevenueCompanionSuite.Application.DTOs.Notification
{
    /// <summary>
    /// A request sent to the notification service under one of its configurations, with its
    /// payload as JSON.
    /// </summary>
    public class ApplicationRequestDto
    {
        public string ConfigurationName { get; set; }
        public string Module { get; set; }
        public string Payload { get; set; }
        public string RequestTag { get; set; }
    }
}
