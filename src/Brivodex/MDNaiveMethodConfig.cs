/*
 * Configures the NaiveMethod machine with a Dataset table input, a MissingDataFiller output and a
 * Dataset output tied to FilledDataTable. It also holds the AnalyzeStyle that
 * NaiveMethod.Transform reads, and Clone copies it.
 */
namespace Brivodex
{
public class MDNaiveMethodConfig : IConfiguration, System.ICloneable
	{
		public AnalyzeStyle AnalyzeStyle {
			get { return analyzeStyle ; }
			set { analyzeStyle = value;}
		}
		 
		public void Configure (ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput ("Dataset", new System.Type[] {typeof (IDataTable)}, false);
			
			confBuilder.DeclareOutput ("MissingDataFiller", null,
			                           new System.Type[] {typeof (IDataSetTransformer)});
			
			confBuilder.DeclareOutput ("Dataset", "FilledDataTable",
			                           new System.Type[] {typeof (IDataTable)});
		}

		/// <summary>
		/// The clone carries the current AnalyzeStyle.
		/// </summary>
		public object Clone ()
		{
			MDNaiveMethodConfig t = new MDNaiveMethodConfig ();
			t.analyzeStyle = analyzeStyle;
			return t;
		}
		#region Private fields
		/// <summary>
		/// With acrossVectors each missing cell gets its feature's mean; with acrossFeatures it
		/// gets the mean of its record's present values.
		/// </summary>
		AnalyzeStyle analyzeStyle = AnalyzeStyle.acrossVectors ;
	#endregion
	}
}
