namespace DORLAVIO.Forms
{
	/// <summary>
	/// Numbers 1 to 3 follow the wProductType byte of OSVERSIONINFOEX.
	/// </summary>
	public enum WindowsProductType
	{
		/// <summary>
		/// Workstation
		/// </summary>
		NTWorkStation = 1,

		/// <summary>
		/// Server in a domin
		/// </summary>
		NTDomainController = 2,
		
        /// <summary>
		/// Server not in a domain.
		/// </summary>
		NTServer = 3
	}
}
