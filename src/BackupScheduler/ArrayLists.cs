/*
 * Provides five growable lists, each backed by a plain array of one element type (float, double,
 * int, short, string), with indexed access, insertion, removal, search, sorting and reversal. Each
 * class keeps its own backing array and capacity, while the element count m_nCount comes from the
 * TypeSafeArrayList base. GetAt, SetAt, Insert and RemoveAt check indexes against that count, not
 * against the array length. Add grows the array by doubling through ArrayUtils.Resize, and Clear,
 * Reverse and SetCapacity replace the array outright. Each list hands out a nested enumerator that
 * reads the live list through its indexer.
 */
using System;
using System.Collections;


namespace BackupScheduler {
	/// <summary>
	/// Summary description for ArrayLists.
	/// </summary>
	[Serializable]
	public class FloatArrayList : TypeSafeArrayList, IEnumerable {
		//Member Variables
		private const int           kINITIALCAPACITY = 16;
		/// <summary>
		/// Only the first m_nCount slots hold list items; the rest are spare room that Add fills
		/// before any resize is needed.
		/// </summary>
		private float[]				m_fArray = new float[kINITIALCAPACITY];
		/// <summary>
		/// Each method that replaces the array sizes it to this value, so Add can detect a full
		/// array by comparing the count with it.
		/// </summary>
		private int                 m_nCapacity = kINITIALCAPACITY;

		public FloatArrayList() {
		}

		/// <summary>
		/// Setting routes through SetCapacity, so a value below the current count throws, and any
		/// other value, smaller or larger, reallocates the array.
		/// </summary>
		public int Capacity {
			get {
				return(m_nCapacity);
			}
			set {
				SetCapacity(value);
			}
		}

		/// <summary>
		/// Both accessors delegate to GetAt and SetAt, so an index at or past the count throws even
		/// when the backing array has a slot there.
		/// </summary>
		public float this[int nIndex] {
			get {
				return GetAt(nIndex); // The get helper method
			}
			set {
				SetAt(nIndex, value); // The set helper method
			}
		}

        /// <summary>
        /// Capacity is set before Clear so the fresh array is already as large as this one, and the
        /// Add loop below never triggers growth; only items up to Count are copied, not spare
        /// slots.
        /// </summary>
        public FloatArrayList Clone()
        {
            FloatArrayList list = new FloatArrayList();

            // clone the capacity
            list.Capacity = Capacity;
            list.Clear();

            for(int ctr = 0; ctr < Count; ++ctr)
                list.Add(this[ctr]);

            return list;
        }

		/// <summary>
		/// Valid indexes run from 0 to m_nCount - 1; with 3 items, index 3 throws
		/// ArgumentOutOfRangeException although the array has 16 slots.
		/// </summary>
		public float GetAt(int nIndex) {
			float        val = 0.0f;

			if((nIndex >= 0) && (nIndex < m_nCount)) {
				val = m_fArray[nIndex];
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}

			return(val);
		}

		/// <summary>
		/// Can only overwrite an existing item; Add is the way to lengthen the list.
		/// </summary>
		public void SetAt(int nIndex, float fVal) {
			if((nIndex >= 0) && (nIndex < m_nCount)) {
				m_fArray[nIndex] = fVal;
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
		}

		/// <summary>
		/// Growth doubles capacity: with 16 items at capacity 16, the 17th Add resizes to 32.
		/// Math.Max keeps growth possible when TrimToSize on an empty list has left capacity 0,
		/// since 0 * 2 would stay 0.
		/// </summary>
		public void Add(float fVal) {
			if(m_nCount == m_nCapacity) {
				m_nCapacity = Math.Max(m_nCapacity * 2, 1);
				m_fArray = (float[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			}
			m_fArray[m_nCount] = fVal;
			m_nCount++;
		}

		/// <summary>
		/// The index must name an existing item, so inserting at position m_nCount (the end) throws
		/// and appending goes through Add. Items from nIndex onward move one slot right, walking
		/// from the end so none is overwritten before it moves: [a, b, c] with Insert(1, x) becomes
		/// [a, x, b, c].
		/// </summary>
		public void Insert(int nIndex, float fVal) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			// Growth must come before the shift, because the shift writes into slot m_nCount.
			if(m_nCount == m_nCapacity) {
				m_nCapacity *= 2;
				m_fArray = (float[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			}
			for(int ix = m_nCount - 1; ix >= nIndex; ix--) {
				m_fArray[ix + 1] = m_fArray[ix];
			}
			m_fArray[nIndex] = fVal;
			m_nCount++;
		}

		/// <summary>
		/// Items after nIndex move one slot left and the count drops; [a, b, c] with RemoveAt(0)
		/// becomes [b, c]. The old last slot is left as is but lies outside the count.
		/// </summary>
		public void RemoveAt(int nIndex) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			for(int ix = nIndex; ix < m_nCount - 1; ix++) {
				m_fArray[ix] = m_fArray[ix + 1];
			}
			m_nCount--;
		}

		/// <summary>
		/// Allocates a new zeroed array of unchanged capacity instead of reusing the old one.
		/// </summary>
		public void Clear() {
			m_nCount = 0;
			m_fArray = (float[])System.Array.CreateInstance(typeof(float), m_nCapacity);
		}

		/// <summary>
		/// Shrinks capacity to exactly the count: 5 items at capacity 16 end at capacity 5, and the
		/// next Add then doubles it to 10.
		/// </summary>
		public void TrimToSize() {
			SetCapacity(m_nCount);
		}

		/// <summary>
		/// Shared by the Capacity setter and TrimToSize; the guard makes sure every current item
		/// fits in the new array.
		/// </summary>
		private void SetCapacity(int nCapacity) {
			// Can't be less than the current count...
			if(nCapacity >= m_nCount) {
				m_nCapacity = nCapacity;
				m_fArray = (float[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			} else {
				throw(new ArgumentOutOfRangeException("nCapacity", nCapacity, "Capacity cannot be set to less than the Count."));
			}
		}

		/// <summary>
		/// Returns a new array exactly m_nCount long with the items in order; an empty list yields
		/// a zero-length array, and later changes to the list do not reach it.
		/// </summary>
		public float[] ToArray() {
			float[]	fArray = null;

			fArray = new float[m_nCount];
			System.Array.Copy(m_fArray, fArray, m_nCount);

			return(fArray);
		}

		/// <summary>
		/// Uses exact == comparison, so NaN is never found because NaN is unequal to itself, while
		/// 0.0f and -0.0f match each other.
		/// </summary>
		public bool Contains(float fVal) {
			bool		rval = false;

			for(int ix = 0; ix < m_nCount; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = true;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(float fVal) {
			return(IndexOf(fVal, 0));
		}

		/// <summary>
		/// nStartIndex is not checked here: a negative value fails at the array access with
		/// IndexOutOfRangeException, and a value at or past the count returns -1.
		/// </summary>
		public int IndexOf(float fVal, int nStartIndex) {
			int			rval = -1;

			for(int ix = nStartIndex; ix < m_nCount; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// The end is clamped to the count: with 10 items, start 8 and search count 5 give an end
		/// of min(13, 10) = 10, so only indexes 8 and 9 are examined.
		/// </summary>
		public int IndexOf(float fVal, int nStartIndex, int nSearchCount) {
			int			rval = -1;
			int			nEndIndex = nStartIndex + nSearchCount;

			nEndIndex = Math.Min(nEndIndex, m_nCount);
			for(int ix = nStartIndex; ix < nEndIndex; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// Builds a new array of the same capacity with the items reversed in slots 0 to m_nCount -
		/// 1, so [1, 2, 3] becomes [3, 2, 1]; spare slots start at zero.
		/// </summary>
		public void Reverse() {
			float[]		fNewArray = null;
			int			ix2 = 0;

			fNewArray = new float[m_nCapacity];
			for(int ix = m_nCount - 1; ix >= 0; ix--) {
				fNewArray[ix2] = m_fArray[ix];
				ix2++;
			}

			m_fArray = fNewArray;
		}

		/// <summary>
		/// Sorts only the first m_nCount slots so spare slots do not mix into the items.
		/// </summary>
		public void Sort() {
			Array.Sort(m_fArray, 0, m_nCount);
		}

		public void Sort(IComparer comparer) {
			Array.Sort(m_fArray, 0, m_nCount, comparer);
		}

		/// <summary>
		/// The range goes straight to Array.Sort, which checks it against the backing array's
		/// length rather than against the count.
		/// </summary>
		public void Sort(int nIndex, int nLength, IComparer comparer) {
			Array.Sort(m_fArray, nIndex, nLength, comparer);
		}

		/// <summary>
		/// Builds text of the form FloatArray= followed by the items separated by commas.
		/// </summary>
		public void DebugDump() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("FloatArray=");
			for(int ix = 0; ix < m_nCount; ix++) {
				if(ix > 0) sb.Append(",");
				sb.Append(m_fArray[ix].ToString());
			}
		}

		/// <summary>
		/// Each call returns a fresh enumerator positioned before the first item.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return(new FloatArrayListEnumerator(this));
		}

		/// <summary>
		/// Reads the list through its indexer instead of a snapshot, so items added or removed
		/// during enumeration are seen; Current returns each float boxed as object.
		/// </summary>
		[Serializable]
		public class FloatArrayListEnumerator : IEnumerator {
			private FloatArrayList	m_Collection;
			/// <summary>
			/// Starts at -1 so the first MoveNext lands on index 0.
			/// </summary>
			private int				m_nIndex = -1;

			public FloatArrayListEnumerator(FloatArrayList collection) {
				m_Collection = collection;
			}

			/// <summary>
			/// Before the first MoveNext, or after MoveNext has returned false, the indexer's range
			/// check throws ArgumentOutOfRangeException.
			/// </summary>
			public object Current {
				get {
					return(m_Collection[m_nIndex]);
				}
			}

			/// <summary>
			/// Compares against Count on every call, so the end point moves if the list changes
			/// while enumerating.
			/// </summary>
			public bool MoveNext() {
				m_nIndex++;

				return(m_nIndex < m_Collection.Count);
			}

			public void Reset() {
				m_nIndex = -1;
			}
		}
	}


	/// <summary>
	/// Summary description for ArrayLists.
	/// </summary>
	[Serializable]
	public class DoubleArrayList : TypeSafeArrayList, IEnumerable {
		//Member Variables
		private const int           kINITIALCAPACITY = 16;
		/// <summary>
		/// Same layout as FloatArrayList with double elements: only the first m_nCount slots are
		/// items.
		/// </summary>
		private double[]			m_fArray = new double[kINITIALCAPACITY];
		private int                 m_nCapacity = kINITIALCAPACITY;

		public DoubleArrayList() {
		}

		public int Capacity {
			get {
				return(m_nCapacity);
			}
			set {
				SetCapacity(value);
			}
		}

		public double this[int nIndex] {
			get {
				return GetAt(nIndex); // The get helper method
			}
			set {
				SetAt(nIndex, value); // The set helper method
			}
		}

        /// <summary>
        /// Capacity is copied before Clear so the new array is full-sized and the Add loop never
        /// resizes.
        /// </summary>
        public DoubleArrayList Clone()
        {
            DoubleArrayList list = new DoubleArrayList();

            // clone the capacity
            list.Capacity = Capacity;
            list.Clear();

            for (int ctr = 0; ctr < Count; ++ctr)
                list.Add(this[ctr]);

            return list;
        }

		public double GetAt(int nIndex) {
			// The float literal widens to a double zero; it is either overwritten or the method
			// throws.
			double			val = 0.0f;

			if((nIndex >= 0) && (nIndex < m_nCount)) {
				val = m_fArray[nIndex];
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}

			return(val);
		}

		public void SetAt(int nIndex, double fVal) {
			if((nIndex >= 0) && (nIndex < m_nCount)) {
				m_fArray[nIndex] = fVal;
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
		}

		/// <summary>
		/// Capacity 16 becomes 32 on the 17th item; Math.Max turns a capacity of 0 into 1.
		/// </summary>
		public void Add(double fVal) {
			if(m_nCount == m_nCapacity) {
				m_nCapacity = Math.Max(m_nCapacity * 2, 1);
				m_fArray = (double[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			}
			m_fArray[m_nCount] = fVal;
			m_nCount++;
		}

		/// <summary>
		/// Only existing positions 0 to m_nCount - 1 are accepted, so inserting at the end throws;
		/// the shift runs from the last item down to nIndex.
		/// </summary>
		public void Insert(int nIndex, double fVal) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			if(m_nCount == m_nCapacity) {
				m_nCapacity *= 2;
				m_fArray = (double[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			}
			for(int ix = m_nCount - 1; ix >= nIndex; ix--) {
				m_fArray[ix + 1] = m_fArray[ix];
			}
			m_fArray[nIndex] = fVal;
			m_nCount++;
		}

		/// <summary>
		/// Items after nIndex move left by one; the vacated last slot is not reset.
		/// </summary>
		public void RemoveAt(int nIndex) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			for(int ix = nIndex; ix < m_nCount - 1; ix++) {
				m_fArray[ix] = m_fArray[ix + 1];
			}
			m_nCount--;
		}

		/// <summary>
		/// The new zeroed array keeps the current capacity.
		/// </summary>
		public void Clear() {
			m_nCount = 0;
			m_fArray = (double[])System.Array.CreateInstance(typeof(double), m_nCapacity);
		}

		public void TrimToSize() {
			SetCapacity(m_nCount);
		}

		/// <summary>
		/// A capacity equal to the count is allowed and leaves no spare slots.
		/// </summary>
		private void SetCapacity(int nCapacity) {
			// Can't be less than the current count...
			if(nCapacity >= m_nCount) {
				m_nCapacity = nCapacity;
				m_fArray = (double[])ArrayUtils.Resize(m_fArray, m_nCapacity);
			} else {
				throw(new ArgumentOutOfRangeException("nCapacity", nCapacity, "Capacity cannot be set to less than the Count."));
			}
		}

		public double[] ToArray() {
			double[]	fArray = null;

			fArray = new double[m_nCount];
			System.Array.Copy(m_fArray, fArray, m_nCount);

			return(fArray);
		}

		/// <summary>
		/// Exact equality: NaN never matches, and 0.0 equals -0.0.
		/// </summary>
		public bool Contains(double fVal) {
			bool		rval = false;

			for(int ix = 0; ix < m_nCount; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = true;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(double fVal) {
			return(IndexOf(fVal, 0));
		}

		public int IndexOf(double fVal, int nStartIndex) {
			int			rval = -1;

			for(int ix = nStartIndex; ix < m_nCount; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// With 6 items, start 2 and search count 3 give an end of min(5, 6) = 5, so indexes 2, 3
		/// and 4 are checked.
		/// </summary>
		public int IndexOf(double fVal, int nStartIndex, int nSearchCount) {
			int			rval = -1;
			int			nEndIndex = nStartIndex + nSearchCount;

			nEndIndex = Math.Min(nEndIndex, m_nCount);
			for(int ix = nStartIndex; ix < nEndIndex; ix++) {
				if(m_fArray[ix] == fVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// The reversed items go into a new array of the same capacity; the old array is dropped.
		/// </summary>
		public void Reverse() {
			double[]	fNewArray = null;
			int			ix2 = 0;

			fNewArray = new double[m_nCapacity];
			for(int ix = m_nCount - 1; ix >= 0; ix--) {
				fNewArray[ix2] = m_fArray[ix];
				ix2++;
			}

			m_fArray = fNewArray;
		}

		public void Sort() {
			Array.Sort(m_fArray, 0, m_nCount);
		}

		public void Sort(IComparer comparer) {
			Array.Sort(m_fArray, 0, m_nCount, comparer);
		}

		/// <summary>
		/// Bounds are validated by Array.Sort against the array length, not the count.
		/// </summary>
		public void Sort(int nIndex, int nLength, IComparer comparer) {
			Array.Sort(m_fArray, nIndex, nLength, comparer);
		}

		public IEnumerator GetEnumerator() {
			return(new DoubleArrayListEnumerator(this));
		}

		/// <summary>
		/// Current boxes each double as object and throws outside the valid range.
		/// </summary>
		[Serializable]
		public class DoubleArrayListEnumerator : IEnumerator {
			private DoubleArrayList	m_Collection;
			private int				m_nIndex = -1;

			public DoubleArrayListEnumerator(DoubleArrayList collection) {
				m_Collection = collection;
			}

			public object Current {
				get {
					return(m_Collection[m_nIndex]);
				}
			}

			public bool MoveNext() {
				m_nIndex++;

				return(m_nIndex < m_Collection.Count);
			}

			public void Reset() {
				m_nIndex = -1;
			}
		}
	}


	/// <summary>
	/// Summary description for ArrayLists.
	/// </summary>
	[Serializable]
	public class IntArrayList : TypeSafeArrayList, IEnumerable {
		//Member Variables
		private const int           kINITIALCAPACITY = 16;
		/// <summary>
		/// Same layout as the other lists with int elements; only the first m_nCount slots are
		/// items.
		/// </summary>
		private int[]				m_nArray = new int[kINITIALCAPACITY];
		private int                 m_nCapacity = kINITIALCAPACITY;

		public IntArrayList() {
		}

		public int Capacity {
			get {
				return(m_nCapacity);
			}
			set {
				SetCapacity(value);
			}
		}

		public int this[int nIndex] {
			get {
				return GetAt(nIndex); // The get helper method
			}
			set {
				SetAt(nIndex, value); // The set helper method
			}
		}

        /// <summary>
        /// Capacity is copied before Clear so the copy loop never triggers a resize.
        /// </summary>
        public IntArrayList Clone()
        {
            IntArrayList list = new IntArrayList();

            // clone the capacity
            list.Capacity = Capacity;
            list.Clear();

            for (int ctr = 0; ctr < Count; ++ctr)
                list.Add(this[ctr]);

            return list;
        }

		public int GetAt(int nIndex) {
			int        val = 0;

			if((nIndex >= 0) && (nIndex < m_nCount)) {
				val = m_nArray[nIndex];
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}

			return(val);
		}

		public void SetAt(int nIndex, int nVal) {
			if((nIndex >= 0) && (nIndex < m_nCount)) {
				m_nArray[nIndex] = nVal;
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
		}

		/// <summary>
		/// Doubling growth: the 17th item moves capacity from 16 to 32, the 33rd to 64.
		/// </summary>
		public void Add(int nVal) {
			if(m_nCount == m_nCapacity) {
				m_nCapacity = Math.Max(m_nCapacity * 2, 1);
				m_nArray = (int[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			}
			m_nArray[m_nCount] = nVal;
			m_nCount++;
		}

		/// <summary>
		/// Insert(0, 9) on [1, 2] moves 2 to slot 2 and 1 to slot 1, then writes 9 into slot 0,
		/// giving [9, 1, 2].
		/// </summary>
		public void Insert(int nIndex, int nVal) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			if(m_nCount == m_nCapacity) {
				m_nCapacity *= 2;
				m_nArray = (int[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			}
			for(int ix = m_nCount - 1; ix >= nIndex; ix--) {
				m_nArray[ix + 1] = m_nArray[ix];
			}
			m_nArray[nIndex] = nVal;
			m_nCount++;
		}

		/// <summary>
		/// The count drops by one after the left shift; index m_nCount - 1 is valid and needs no
		/// shift.
		/// </summary>
		public void RemoveAt(int nIndex) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			for(int ix = nIndex; ix < m_nCount - 1; ix++) {
				m_nArray[ix] = m_nArray[ix + 1];
			}
			m_nCount--;
		}

		/// <summary>
		/// All slots of the new array hold 0.
		/// </summary>
		public void Clear() {
			m_nCount = 0;
			m_nArray = (int[])System.Array.CreateInstance(typeof(int), m_nCapacity);
		}

		/// <summary>
		/// On an empty list this sets capacity to 0; Add can still grow from there.
		/// </summary>
		public void TrimToSize() {
			SetCapacity(m_nCount);
		}

		private void SetCapacity(int nCapacity) {
			// Can't be less than the current count...
			if(nCapacity >= m_nCount) {
				m_nCapacity = nCapacity;
				m_nArray = (int[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			} else {
				throw(new ArgumentOutOfRangeException("nCapacity", nCapacity, "Capacity cannot be set to less than the Count."));
			}
		}

		/// <summary>
		/// The copy covers only the counted items.
		/// </summary>
		public int[] ToArray() {
			int[]	nArray = null;

			nArray = new int[m_nCount];
			System.Array.Copy(m_nArray, nArray, m_nCount);

			return(nArray);
		}

		public bool Contains(int nVal) {
			bool		rval = false;

			for(int ix = 0; ix < m_nCount; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = true;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(int nVal) {
			return(IndexOf(nVal, 0));
		}

		public int IndexOf(int nVal, int nStartIndex) {
			int			rval = -1;

			for(int ix = nStartIndex; ix < m_nCount; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// nStartIndex + nSearchCount is computed without overflow checks: start 1 with search
		/// count int.MaxValue wraps to a negative end, so no item is examined and -1 is returned.
		/// </summary>
		public int IndexOf(int nVal, int nStartIndex, int nSearchCount) {
			int			rval = -1;
			int			nEndIndex = nStartIndex + nSearchCount;

			nEndIndex = Math.Min(nEndIndex, m_nCount);
			for(int ix = nStartIndex; ix < nEndIndex; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		public void Reverse() {
			int[]		nNewArray = null;
			int			ix2 = 0;

			nNewArray = new int[m_nCapacity];
			for(int ix = m_nCount - 1; ix >= 0; ix--) {
				nNewArray[ix2] = m_nArray[ix];
				ix2++;
			}

			m_nArray = nNewArray;
		}

		/// <summary>
		/// Sorts the counted items in ascending numeric order.
		/// </summary>
		public void Sort() {
			Array.Sort(m_nArray, 0, m_nCount);
		}

		public void Sort(IComparer comparer) {
			Array.Sort(m_nArray, 0, m_nCount, comparer);
		}

		public void Sort(int nIndex, int nLength, IComparer comparer) {
			Array.Sort(m_nArray, nIndex, nLength, comparer);
		}

		public IEnumerator GetEnumerator() {
			return(new IntArrayListEnumerator(this));
		}

		/// <summary>
		/// Current boxes each int as object and reads the live list on every access.
		/// </summary>
		[Serializable]
		public class IntArrayListEnumerator : IEnumerator {
			private IntArrayList	m_Collection;
			private int				m_nIndex = -1;

			public IntArrayListEnumerator(IntArrayList collection) {
				m_Collection = collection;
			}

			public object Current {
				get {
					return(m_Collection[m_nIndex]);
				}
			}

			public bool MoveNext() {
				m_nIndex++;

				return(m_nIndex < m_Collection.Count);
			}

			public void Reset() {
				m_nIndex = -1;
			}
		}
	}


	/// <summary>
	/// Summary description for ArrayLists.
	/// </summary>
	[Serializable]
	public class ShortArrayList : TypeSafeArrayList, IEnumerable {
		//Member Variables
		private const int           kINITIALCAPACITY = 16;
		/// <summary>
		/// Same layout as the other lists with short elements; only the first m_nCount slots are
		/// items.
		/// </summary>
		private short[]				m_nArray = new short[kINITIALCAPACITY];
		private int                 m_nCapacity = kINITIALCAPACITY;

		public ShortArrayList() {
		}

		public int Capacity {
			get {
				return(m_nCapacity);
			}
			set {
				SetCapacity(value);
			}
		}

		public short this[int nIndex] {
			get {
				return GetAt(nIndex); // The get helper method
			}
			set {
				SetAt(nIndex, value); // The set helper method
			}
		}

        /// <summary>
        /// Capacity is copied before Clear so the copy loop never resizes.
        /// </summary>
        public ShortArrayList Clone()
        {
            ShortArrayList list = new ShortArrayList();

            // clone the capacity
            list.Capacity = Capacity;
            list.Clear();

            for (int ctr = 0; ctr < Count; ++ctr)
                list.Add((short)this[ctr]);

            return list;
        }

		public short GetAt(int nIndex) {
			short        val = 0;

			if((nIndex >= 0) && (nIndex < m_nCount)) {
				val = m_nArray[nIndex];
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}

			return(val);
		}

		public void SetAt(int nIndex, short nVal) {
			if((nIndex >= 0) && (nIndex < m_nCount)) {
				m_nArray[nIndex] = nVal;
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
		}

		/// <summary>
		/// Doubling growth with Math.Max so a capacity of 0 grows to 1.
		/// </summary>
		public void Add(short nVal) {
			if(m_nCount == m_nCapacity) {
				m_nCapacity = Math.Max(m_nCapacity * 2, 1);
				m_nArray = (short[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			}
			m_nArray[m_nCount] = nVal;
			m_nCount++;
		}

		/// <summary>
		/// The index must name an existing item; the end position goes through Add.
		/// </summary>
		public void Insert(int nIndex, short nVal) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			if(m_nCount == m_nCapacity) {
				m_nCapacity *= 2;
				m_nArray = (short[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			}
			for(int ix = m_nCount - 1; ix >= nIndex; ix--) {
				m_nArray[ix + 1] = m_nArray[ix];
			}
			m_nArray[nIndex] = nVal;
			m_nCount++;
		}

		public void RemoveAt(int nIndex) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			for(int ix = nIndex; ix < m_nCount - 1; ix++) {
				m_nArray[ix] = m_nArray[ix + 1];
			}
			m_nCount--;
		}

		public void Clear() {
			m_nCount = 0;
			m_nArray = (short[])System.Array.CreateInstance(typeof(short), m_nCapacity);
		}

		public void TrimToSize() {
			SetCapacity(m_nCount);
		}

		/// <summary>
		/// Used by the Capacity setter and TrimToSize; values below the count throw.
		/// </summary>
		private void SetCapacity(int nCapacity) {
			// Can't be less than the current count...
			if(nCapacity >= m_nCount) {
				m_nCapacity = nCapacity;
				m_nArray = (short[])ArrayUtils.Resize(m_nArray, m_nCapacity);
			} else {
				throw(new ArgumentOutOfRangeException("nCapacity", nCapacity, "Capacity cannot be set to less than the Count."));
			}
		}

		public short[] ToArray() {
			short[]	nArray = null;

			nArray = new short[m_nCount];
			System.Array.Copy(m_nArray, nArray, m_nCount);

			return(nArray);
		}

		public bool Contains(short nVal) {
			bool		rval = false;

			for(int ix = 0; ix < m_nCount; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = true;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(short nVal) {
			return(IndexOf(nVal, 0));
		}

		public int IndexOf(short nVal, int nStartIndex) {
			int			rval = -1;

			for(int ix = nStartIndex; ix < m_nCount; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// The end is the smaller of nStartIndex + nSearchCount and the count.
		/// </summary>
		public int IndexOf(short nVal, int nStartIndex, int nSearchCount) {
			int			rval = -1;
			int			nEndIndex = nStartIndex + nSearchCount;

			nEndIndex = Math.Min(nEndIndex, m_nCount);
			for(int ix = nStartIndex; ix < nEndIndex; ix++) {
				if(m_nArray[ix] == nVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		/// <summary>
		/// The reversed items fill slots 0 to m_nCount - 1 of a new array of the same capacity.
		/// </summary>
		public void Reverse() {
			short[]		nNewArray = null;
			int			ix2 = 0;

			nNewArray = new short[m_nCapacity];
			for(int ix = m_nCount - 1; ix >= 0; ix--) {
				nNewArray[ix2] = m_nArray[ix];
				ix2++;
			}

			m_nArray = nNewArray;
		}

		public void Sort() {
			Array.Sort(m_nArray, 0, m_nCount);
		}

		public void Sort(IComparer comparer) {
			Array.Sort(m_nArray, 0, m_nCount, comparer);
		}

		/// <summary>
		/// The range goes to Array.Sort unchanged and is validated against the array length.
		/// </summary>
		public void Sort(int nIndex, int nLength, IComparer comparer) {
			Array.Sort(m_nArray, nIndex, nLength, comparer);
		}

		#region IEnumerable Members

		/// <summary>
		/// Returns a new enumerator each time, positioned before the first item.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return(new ShortArrayListEnumerator(this));
		}

		#endregion

		/// <summary>
		/// Current boxes each short as object and throws outside the valid range.
		/// </summary>
		[Serializable]
		public class ShortArrayListEnumerator : IEnumerator {
			private ShortArrayList	m_Collection;
			private int				m_nIndex = -1;

			public ShortArrayListEnumerator(ShortArrayList collection) {
				m_Collection = collection;
			}

			public object Current {
				get {
					return(m_Collection[m_nIndex]);
				}
			}

			public bool MoveNext() {
				m_nIndex++;

				return(m_nIndex < m_Collection.Count);
			}

			public void Reset() {
				m_nIndex = -1;
			}
		}
	}


	/// <summary>
	/// Summary description for ArrayLists.
	/// </summary>
	[Serializable]
	public class StringArrayList : TypeSafeArrayList, IEnumerable {
		//Member Variables
		private const int           kINITIALCAPACITY = 16;
		/// <summary>
		/// Slots past the count, and any slot given null, hold null.
		/// </summary>
		private string[]			m_strArray = new string[kINITIALCAPACITY];
		private int                 m_nCapacity = kINITIALCAPACITY;

		public StringArrayList() {
		}

		public int Capacity {
			get {
				return(m_nCapacity);
			}
			set {
				SetCapacity(value);
			}
		}

		public string this[int nIndex] {
			get {
				return GetAt(nIndex); // The get helper method
			}
			set {
				SetAt(nIndex, value); // The set helper method
			}
		}

        /// <summary>
        /// The copy shares the same string objects; since strings are immutable, changes to one
        /// list do not show in the other.
        /// </summary>
        public StringArrayList Clone()
        {
            StringArrayList list = new StringArrayList();

            // clone the capacity
            list.Capacity = Capacity;
            list.Clear();

            for (int ctr = 0; ctr < Count; ++ctr)
                list.Add(this[ctr]);

            return list;
        }

		/// <summary>
		/// A slot holding null returns null.
		/// </summary>
		public string GetAt(int nIndex) {
			string        str = "";

			if((nIndex >= 0) && (nIndex < m_nCount)) {
				str = m_strArray[nIndex];
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}

			return(str);
		}

		public void SetAt(int nIndex, string strVal) {
			if((nIndex >= 0) && (nIndex < m_nCount)) {
				m_strArray[nIndex] = strVal;
			} else {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
		}

		/// <summary>
		/// null is accepted and stored like any other value.
		/// </summary>
		public void Add(string strVal) {
			if(m_nCount == m_nCapacity) {
				m_nCapacity = Math.Max(m_nCapacity * 2, 1);
				m_strArray = (string[])ArrayUtils.Resize(m_strArray, m_nCapacity);
			}
			m_strArray[m_nCount] = strVal;
			m_nCount++;
		}

		public void Insert(int nIndex, string strVal) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			if(m_nCount == m_nCapacity) {
				m_nCapacity *= 2;
				m_strArray = (string[])ArrayUtils.Resize(m_strArray, m_nCapacity);
			}
			for(int ix = m_nCount - 1; ix >= nIndex; ix--) {
				m_strArray[ix + 1] = m_strArray[ix];
			}
			m_strArray[nIndex] = strVal;
			m_nCount++;
		}

		public void RemoveAt(int nIndex) {
			if(nIndex < 0 || nIndex >= m_nCount) {
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			for(int ix = nIndex; ix < m_nCount - 1; ix++) {
				m_strArray[ix] = m_strArray[ix + 1];
			}
			m_nCount--;
		}

		public void Clear() {
			m_nCount = 0;
			m_strArray = (string[])System.Array.CreateInstance(typeof(string), m_nCapacity);
		}

		public void TrimToSize() {
			SetCapacity(m_nCount);
		}

		private void SetCapacity(int nCapacity) {
			// Can't be less than the current count...
			if(nCapacity >= m_nCount) {
				m_nCapacity = nCapacity;
				m_strArray = (string[])ArrayUtils.Resize(m_strArray, m_nCapacity);
			} else {
				throw(new ArgumentOutOfRangeException("nCapacity", nCapacity, "Capacity cannot be set to less than the Count."));
			}
		}

		public string[] ToArray() {
			string[]	strArray = null;

			strArray = new string[m_nCount];
			System.Array.Copy(m_strArray, strArray, m_nCount);

			return(strArray);
		}

		/// <summary>
		/// String == compares by value and ordinally, so "a" and "A" differ, and a null argument
		/// matches a stored null.
		/// </summary>
		public bool Contains(string strVal) {
			bool		rval = false;

			for(int ix = 0; ix < m_nCount; ix++) {
				if(m_strArray[ix] == strVal) {
					rval = true;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(string strVal) {
			return(IndexOf(strVal, 0));
		}

		public int IndexOf(string strVal, int nStartIndex) {
			int			rval = -1;

			for(int ix = nStartIndex; ix < m_nCount; ix++) {
				if(m_strArray[ix] == strVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		public int IndexOf(string strVal, int nStartIndex, int nSearchCount) {
			int			rval = -1;
			int			nEndIndex = nStartIndex + nSearchCount;

			nEndIndex = Math.Min(nEndIndex, m_nCount);
			for(int ix = nStartIndex; ix < nEndIndex; ix++) {
				if(m_strArray[ix] == strVal) {
					rval = ix;
					break;
				}
			}

			return(rval);
		}

		public void Reverse() {
			string[]	strNewArray = null;
			int			ix2 = 0;

			strNewArray = new string[m_nCapacity];
			for(int ix = m_nCount - 1; ix >= 0; ix--) {
				strNewArray[ix2] = m_strArray[ix];
				ix2++;
			}

			m_strArray = strNewArray;
		}

		/// <summary>
		/// The default comparison puts null entries before all strings.
		/// </summary>
		public void Sort() {
			Array.Sort(m_strArray, 0, m_nCount);
		}

		public void Sort(IComparer comparer) {
			Array.Sort(m_strArray, 0, m_nCount, comparer);
		}

		public void Sort(int nIndex, int nLength, IComparer comparer) {
			Array.Sort(m_strArray, nIndex, nLength, comparer);
		}

		/// <summary>
		/// Adds each item of strList in its order through its enumerator, growing this list through
		/// Add as needed.
		/// </summary>
		public void Append(StringArrayList strList) {
			foreach(string str in strList) {
				Add(str);
			}
		}

		/// <summary>
		/// Keeps the first occurrence of each value in the original order: ["a", "b", "a", null,
		/// "b", null] becomes ["a", "b", null]. The clone is taken first because Clear empties this
		/// list before the loop reads the items back, and the Hashtable compares string keys by
		/// value and case-sensitively.
		/// </summary>
		public void RemoveDuplicates() {
			StringArrayList		strClone = null;
			Hashtable			htList = new Hashtable();

			strClone = Clone();

			Clear();
			foreach(string str in strClone) {
				// A Hashtable takes no null key, so DBNull stands for a null string.
				object key = (str == null) ? (object)DBNull.Value : str;
				if(htList.ContainsKey(key) == false) {
					Add(str);
					htList.Add(key, 1);
				}
			}
		}

		/// <summary>
		/// Returns a fresh enumerator over the live list.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return(new StringArrayListEnumerator(this));
		}

		/// <summary>
		/// Current returns the string through the indexer, so it throws before the first MoveNext
		/// or past the last item.
		/// </summary>
		[Serializable]
		public class StringArrayListEnumerator : IEnumerator {
			private StringArrayList	m_Collection;
			private int				m_nIndex = -1;

			public StringArrayListEnumerator(StringArrayList collection) {
				m_Collection = collection;
			}

			public object Current {
				get {
					return(m_Collection[m_nIndex]);
				}
			}

			public bool MoveNext() {
				m_nIndex++;

				return(m_nIndex < m_Collection.Count);
			}

			public void Reset() {
				m_nIndex = -1;
			}
		}
	}
} // namespace BackupScheduler
