namespace RevenueCompanionSuite.Domain.Common
{
    public static class UniqueID
    {
        /// <summary>
        /// A random number of the given count of digits.
        /// </summary>
        public static string GenerateRandomNumber(int length) =>
            string.Concat(Enumerable.Range(0, length).Select(_ => Random.Shared.Next(10)));
    }
}
