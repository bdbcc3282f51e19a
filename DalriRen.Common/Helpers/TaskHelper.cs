using System;
using System.Threading.Tasks;

namespace DalriRen.Common.Helpers
{
    public static class TaskHelper
    {
        /// <summary>
        /// Fire and forget: the caller does not wait, and a failure is logged instead of lost.
        /// </summary>
        public static async void ExecuteAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
