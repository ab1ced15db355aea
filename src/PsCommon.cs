namespace ValraRio
{
	/// <summary>
	/// Holds no state, and its constructor does nothing.
	/// </summary>
	class PsCommon
	{
		public PsCommon() { }
	}
}
