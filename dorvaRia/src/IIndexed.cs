namespace dorvaRia {

	/// <summary>
	/// IIndexed.
	/// </summary>
	public interface IIndexed {
		/// <summary>
		/// Ix has a setter, so the index can be reassigned after creation.
		/// </summary>
		int Ix { get; set; }
	}
}
