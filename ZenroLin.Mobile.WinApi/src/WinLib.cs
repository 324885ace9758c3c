namespace ZenroLin.Mobile.WinApi { public static class WinLib
{
	/// <summary>
	/// Checks to see if a Library exists
	/// </summary>
	/// <param name="library">The full or partial path name to the Library</param>
	/// <returns>Whether the Library exists</returns>
	public static bool LibExists(string library)
	{
		// The library is loaded only to test that it exists. When loading succeeds it is freed at
		// once, so no reference is kept.
		int module = Functions.LoadLibrary(library);
		if (module != 0) Functions.FreeLibrary(module);
		if (module == 0) return false;
		return true;
	}

	/// <summary>
	/// Checks to see if a Library exists, and if a specific API exists in the Library
	/// </summary>
	/// <param name="library">The full or partial path name to the Library</param>
	/// <param name="entry">The name or ordinal number of the API</param>
	/// <returns>Whether the Library and the API exists</returns>
	public static bool EntryPointExists(string library, string entry)
	{
		int module = Functions.LoadLibrary(library);
		int proc = 0;
		if (module != 0) {
			try {
				// Freeing in finally keeps the library reference from leaking if the lookup
				// throws.
				proc = Functions.GetProcAddress(module, entry);
			} finally { Functions.FreeLibrary(module); }
		}
		if (module == 0 || proc == 0) return false;
		return true;
	}
}}
