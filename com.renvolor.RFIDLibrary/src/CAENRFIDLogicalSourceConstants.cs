namespace com.renvolor.RFIDLibrary
{
	/*
	 * Constant parameters for GEN2 Logical Sources
	 * S0,S1,S2,S3 = IVNENTORY SESSIONS
	 * A,B = TARGETS
	 * Y,N = SELECTED OR NOT
	 */
	public enum CAENRFIDLogicalSourceConstants
	{
		/// <summary>
		/// Several groups share 0 to 3. Values only have meaning together with the parameter they
		/// are sent for, such as session, target or selected.
		/// </summary>
		EPC_C1G2_SESSION_S0 = 0,
		EPC_C1G2_SESSION_S1 = 1,
		EPC_C1G2_SESSION_S2 = 2,
		EPC_C1G2_SESSION_S3 = 3,
		
		EPC_C1G2_TARGET_A = 0,
		EPC_C1G2_TARGET_B = 1,
		
		/// <summary>
		/// SELECTED_YES is 3 and SELECTED_NO is 2, the opposite of the lower numbering of the other
		/// groups.
		/// </summary>
		EPC_C1G2_SELECTED_YES = 3,
		EPC_C1G2_SELECTED_NO = 2,
		EPC_C1G2_ALL_SELECTED = 0,

		ISO18006B_DESB_ON = 1,
		ISO18006B_DESB_OFF = 0
	}
}
