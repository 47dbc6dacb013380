namespace DORLAVIO.Threading
{
	/// <summary>
	/// Represents a linked list of dispatcher items that all have the same priority.
	/// </summary>
	internal class PriorityChain<T>
	{
		/// <summary>
		/// These fields only mark the ends of the chain. The public setters let outside code relink
		/// the chain, so whoever links or unlinks an item must update head, tail and count
		/// together.
		/// </summary>
		PriorityItem<T> head, tail;        // head and tail of the chain
		DispatcherPriority priority;    // priority for all items in the chain
		int count;                      // number of items in the chain

		/// <summary>
		/// Creates a new linked list of dispatcher items.
		/// </summary>
		/// <param name="priority">
		/// The priority that all items in the list have.
		/// </param>
		public PriorityChain(DispatcherPriority priority)
		{
			// head and tail start null and count starts at zero, so a new chain is empty.
			this.priority = priority;
		}

		/// <summary>
		/// Returns the priority that all items in the list have.
		/// </summary>
		public DispatcherPriority Priority
		{
			get
			{
				return priority;
			}
			set
			{
				priority = value;
			}
		}

		/// <summary>
		/// Returns the number of items in the list.
		/// </summary>
		public int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}

		/// <summary>
		/// Returns the item that is at the head of the list.
		/// </summary>
		public PriorityItem<T> Head
		{
			get
			{
				return head;
			}
			set
			{
				head = value;
			}
		}

		/// <summary>
		/// Returns the item that is at the tail of the list.
		/// </summary>
		public PriorityItem<T> Tail
		{
			get
			{
				return tail;
			}
			set
			{
				tail = value;
			}
		}
	}
}
