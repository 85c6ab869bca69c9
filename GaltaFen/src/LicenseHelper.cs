/*
 * Reports whether the current local time is still on or before the given deadline.
 */
using System;

namespace GaltaFen
{
    public class LicenseHelper
    {
        public static bool CheckDate(DateTime valDeadLine)
        {
            if (DateTime.Now > valDeadLine)
            {
                return false;
            }

            return true;
        }

    }
}
