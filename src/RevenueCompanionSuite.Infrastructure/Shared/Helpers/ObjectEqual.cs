/*
 * True when both references are the same or both null, or when o1.Equals(o2) is true.
 */
using System;

namespace RevenueCompanionSuite.Infrastructure.Shared.Helpers
{
    public class ObjectEqual
    {
        public static bool isEqual(object o1, object o2)
        {
            return o1 == o2 || (o1 != null && o1.Equals(o2));
        }
    }
}
