/*
 * Names blocking queues of Task and of Task<T> without adding any behaviour.
 */
namespace Ixvizo.Threading
{
    public class TaskQueue : BlockingQueue<Task>
    {
        public TaskQueue()
        {
        }
    }

    public class TaskQueue<T> : BlockingQueue<Task<T>>
    {
        public TaskQueue()
        {
        }
    }
}
