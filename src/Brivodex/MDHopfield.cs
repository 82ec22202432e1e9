/*
 * Prints the input table to the console and returns a clone of it unchanged. MDHopfieldConfig
 * declares the single table input and the output read from FilledDataTable. Run takes the
 * "Dataset" input and its feature statistics, and Transform writes each value row by row, then
 * each feature's mean.
 */
using System;

namespace Brivodex
{
  /// <summary>
  /// Declares one table input and the "DataSet" output, read from the FilledDataTable property.
  /// </summary>
  public class MDHopfieldConfig : IConfiguration
  {
    public void Configure(ConfigBuilder confBuilder)
    {

      confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
      confBuilder.DeclareOutput("DataSet", "FilledDataTable", new Type[] { typeof(IDataTable) });
    }

    public object Clone()
    {
      return new MDHopfieldConfig();
    }
  }

  // MDHopfield MACHINE
  [MachineAttribute("MDHopfield", typeof(MDHopfieldConfig))]
  public class MDHopfield : IMachine
  {
    private IMachineBase modelBase;
    private FeatureStat[] fs;

    private IDataTable dataTable;
    private float[,] values;

    private IDataTable filledDataTable;

    public IDataSet FilledDataTable
    {
      get
      {
        return filledDataTable;
      }
    }

    public void SetMachineBase(IMachineBase _modelBase)
    {
      modelBase = _modelBase;
    }

    public void Run(ref bool shouldTerminate)
    {
      IDataTable dataset = modelBase.GetInput("Dataset") as IDataTable;

      // Transform reads one mean per feature from fs, so fs must be set here first.
      fs = dataset.FeatureStatistics;

      filledDataTable = (IDataTable)Transform(dataset);
    }

    public IDataSet Transform(IDataSet dataSet)
    {
      dataTable = dataSet as IDataTable;

      IDataTableBuilder tableBuilder = (IDataTableBuilder)dataTable.GetBuilder();
      tableBuilder.CloneFrom(dataTable);

      values = tableBuilder.Values;

      // Writes one console line per row, with values separated by spaces.
      for (int i = 0; i < dataTable.InstanceCount; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count; j++){
          Console.Write(values[i, j] + " ");
        }
        Console.WriteLine();
      }
      // The means share one line, and no line break follows them.
      for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
        Console.Write(fs[j].mean + " ");

      // The clone is returned with no values changed.
      return tableBuilder.Build();
    }
  }

}
