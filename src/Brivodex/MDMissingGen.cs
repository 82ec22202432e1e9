/*
 * Hides a configured percentage of a table's cells. MDMissingGenConfig holds LossRate, clamped to
 * 0–100. Transform reads LossRate through the machine base, so SetMachineBase must come first. It
 * then draws cells without replacement from a list of flattened indices, overwrites each chosen
 * value with a fixed constant and flags it missing.
 */
using System;
using System.Collections.Generic;

namespace Brivodex
{
  // MDMissingGen CONFIGURATION
  public class MDMissingGenConfig : IConfiguration
  {
    private int mLossRate = 10;

    public int LossRate
    {
      get
      {
        return mLossRate;
      }
      set
      {
        if (value < 0) mLossRate = 0;
        else if (value > 100) mLossRate = 100;
        else mLossRate = value;
      }
    }

    public void Configure(ConfigBuilder confBuilder)
    {

      confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
      confBuilder.DeclareOutput("MissingDataGenerator", null, new Type[] { typeof(IDataSetTransformer) });
      confBuilder.DeclareOutput("Dataset", "MissingDataTable", new Type[] { typeof(IDataTable) });
    }

    /// <summary>
    /// The clone carries the current LossRate.
    /// </summary>
    public object Clone()
    {
      MDMissingGenConfig C = new MDMissingGenConfig();
      C.mLossRate = mLossRate;
      return C;
    }
  }



  // MDMissingGen MACHINE
  [MachineAttribute("MDMissingGen", typeof(MDMissingGenConfig))]
  public class MDMissingGen : IMachine, IDataSetTransformer
  {
    private IMachineBase modelBase;



    private IDataTable mMissingDataTable;

    public IDataTable MissingDataTable
    {
      get
      {
        return mMissingDataTable;
      }
    }


    public void SetMachineBase(IMachineBase _modelBase)
    {
      modelBase = _modelBase;
    }





    public void Run(ref bool shouldTerminate)
    {
      IDataTable dataset = modelBase.GetInput("Dataset") as IDataTable;

      mMissingDataTable = (IDataTable)Transform(dataset);
    }



    public IDataSet Transform(IDataSet dataSet)
    {
      IDataTable dataTable = dataSet as IDataTable;

      IDataTableBuilder tableBuilder = (IDataTableBuilder)dataTable.GetBuilder();

      // The rate comes from the live configuration object at call time, not from a value copied
      // into this machine.
      int lossRate = ((MDMissingGenConfig)modelBase.ConfBase.Configuration).LossRate;

      tableBuilder.CloneFrom(dataTable);

      float[,] values = tableBuilder.Values;
      bool[,] mask = tableBuilder.Missing;

      List<int> indexList = new List<int>();

      int listIndex=0;
      for (int i = 0; i < dataTable.InstanceCount; i++)
        for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
          indexList.Add (listIndex++);


      Random generator = new Random();

      // The count uses integer division: 7 rows × 3 features at 10% gives 21*10/100 = 2 cells. The
      // count never exceeds the number of cells, so the list is never empty when drawn from.
      for (int i=0;i< dataTable.InstanceCount * dataTable.FeaturesInfo.Count * lossRate / 100; i++)
      {
        // Next() is never negative, so the modulo stays inside the shrinking list; removing the
        // drawn entry keeps a cell from being picked twice.
        int selectedIndex = generator.Next() % listIndex;
        int realIndex= indexList[selectedIndex];
        listIndex--;
        indexList.RemoveAt (selectedIndex);

        // Flat indices are row-major: index 7 with 3 features is row 2, column 1.
        int r = realIndex / dataTable.FeaturesInfo.Count;
        int c = realIndex % dataTable.FeaturesInfo.Count;
        values[r, c] = 10000000;
        mask[r, c] = true;
      }

      return tableBuilder.Build ();
    }
  }
}
