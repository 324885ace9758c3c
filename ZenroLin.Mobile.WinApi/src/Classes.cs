/*
 * Plain data holders for one process entry and one thread entry, filled from snapshot enumeration.
 */
namespace ZenroLin.Mobile.WinApi {
#region PROCESS ENUMERATION
	public class ProcEntry
	{
		public string ExeName;
		public uint ID;
	}
#endregion
#region THREAD ENUMERATION
	public class ThreadEntry
	{
		public uint Usage;
		public uint ThreadID;
		public uint OwnerProcessID;
		public int BasePri;
		public int DeltaPri;
	}
#endregion
}
