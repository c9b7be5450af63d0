/*
 * Treats a response status as success only when its numeric value is positive, so zero and
 * negative values count as failures.
 */
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
    public class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            return ((int) status) > 0;
        }
    }
}
