namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Diagnosis item type.
	///A diagnosis item can be either a standard diagnosis or a USI diagnosis.
	///</summary>
	public struct DiagnosisItem
	{
		/// <summary>
		/// Information to identifiy where diagnosis are set.
		/// </summary>
		public DiagnosisSource Source;

		/// <summary>
		/// All standard diagnoses available as list.
		/// </summary>
		public StandardDiagnosisInformation[] StandardDiagnoses;

		/// <summary>
		/// All user specific identifier diagnoses available as list.
		/// </summary>
		public UsiDiagnosisInformation[] USIDiagnoses;
	}
}
