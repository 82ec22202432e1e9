/*
 * Declares a machine configuration with no settings. It has a "Dataset" input taking an
 * IDataTable, a "MissingDataFiller" output of type IDataSetTransformer, and a "Dataset" output
 * tied to FilledDataTable.
 */
using System;

namespace Brivodex
{
    public class MDDataAugmentationConfig : IConfiguration, ICloneable
    {
        #region Private fields

        #endregion
            
        /// <summary>
        /// The configuration of a machine is specified entirely here.
        /// </summary>
            
        public void Configure(ConfigBuilder confBuilder)
        {
            confBuilder.DeclareInput ("Dataset", new Type[] {typeof(IDataTable)}, false);
                
            confBuilder.DeclareOutput ("MissingDataFiller", null, new Type[] {typeof(IDataSetTransformer)});
            confBuilder.DeclareOutput ("Dataset", "FilledDataTable", new Type[] { typeof(IDataTable)});
        }

        public object Clone ()
        {
            // The class holds no fields, so a new instance is already an equal clone.
            return new MDDataAugmentationConfig ();
        }
    }
}
