/*
 * Pairs one item with its index for one step of a parallel iteration; Break ends the step by
 * throwing AsyncOperationCancelException.
 */
namespace Ixvizo.Threading
{
    public sealed class ParallelIterationTask<T>
    {
        public T Item { get; private set; }
        public int ItemIndex { get; private set; }


        public ParallelIterationTask(T item, int index)
        {
            this.Item = item;
            this.ItemIndex = index;
        }


        public void Break()
        {
            throw new AsyncOperationCancelException();
        }


        public override string ToString()
        {
            return string.Format("[ParallelIterationTask:{0}] {1}", ItemIndex, Item);
        }
    }
}
