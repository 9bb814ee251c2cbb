/*
 * DiscardTask does nothing, so calling it on a task neither awaits the task nor observes its
 * exceptions.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace LeistungApp.Extentions
{
    [Preserve(AllMembers = true)]
    public static class TaskExtensions
    {
        public static void DiscardTask(this Task ignored)
        {
        }
    }
}
