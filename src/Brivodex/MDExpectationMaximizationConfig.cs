/*
 * Declares a Dataset table input and two outputs: a transformer and the filled table, read from
 * FilledDataTable.
 */
using System;

namespace Brivodex
{
	public class MDExpectationMaximizationConfig : IConfiguration, ICloneable
	{
		public void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput ("Dataset", new Type[]{ typeof(IDataTable) }, false);
			confBuilder.DeclareOutput ("MissingDataFiller", null, new Type[]{ typeof(IDataSetTransformer) });
			confBuilder.DeclareOutput ("Dataset", "FilledDataTable", new Type[]{ typeof(IDataTable) });
		}

		/// <summary>
		/// Holds no state, so a fresh instance suffices.
		/// </summary>
		public object Clone()
		{
			return new MDExpectationMaximizationConfig ();
		}
	}
}
