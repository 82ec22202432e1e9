/*
 * Fills the missing cells of a numeric table by expectation maximization under a multivariate
 * normal model. It works on a bordered (features+1)-square matrix whose row and column 0 hold
 * means. Transform clones the input and must run the setup methods in order: generateTethaMatrix
 * seeds means and unit variances, createRMatrix groups rows by missing pattern, createMatrixes
 * splits each pattern into observed and missing features, and createTMatrix and generateTobsMatrix
 * sum the observed statistics. Fifty passes then sweep the parameter matrix per pattern, predict
 * each missing cell from the observed ones and re-estimate means and covariances. The last
 * predictions are written into the clone.
 */
using System;
using System.Collections.Generic;



namespace Brivodex
{
  // MDExpectationMaximization MACHINE
  [MachineAttribute("MDExpectationMaximization", typeof(MDExpectationMaximizationConfig))]
  public class MDExpectationMaximization : IMachine, IDataSetTransformer
  {
    private IMachineBase modelBase;
    private FeatureStat[] fs;

    /// <summary>
    /// Set in Transform to the cloned builder's arrays; all methods read them, and only the last
    /// step of Transform writes into them.
    /// </summary>
    private float[,] values;
    private bool[,] missing;

    // THE INPUT TABLE
    private IDataTable dataTable;

    // numberOfUniqPatterns--> k
    private int numberOfUniqPatterns;
    // Smatrix[k][p]-->S(k)
    private bool[,] Smatrix;
    // uniqPatternCounter[k]-->Ik
    private List<int>[] uniqPatternCounter;
    // OMatrix[k][i]-->O(Sk)
    private List<int>[] OMatrix;
    // MMatrix[k][i]-->M(Sk)
    private List<int>[] MMatrix;
    // TMatrix[k][t,w]-->T(t,ω)
    private float[,,] TMatrix;
    // TobsMatrix[t][ω]-->Tobs
    private float[,] TobsMatrix;
    // TethaMatrix[t][ω]-->TetaHat
    private float[,] TethaMatrix;

    /// <summary>
    /// Set by Run and exposed through FilledDataTable; it is null until Run has finished.
    /// </summary>
    private IDataTable filledDataTable;

    /// <summary>
    /// Averages column i over rows whose missing flag is false; if no row is observed, the float
    /// division 0/0 gives NaN, which then enters the starting matrix.
    /// </summary>
    public float calculateMean(int i)
    {
      int numberOfInstances = 0;
      float sumOfItems = 0;
      for (int j = 0; j < dataTable.InstanceCount; j++)
      {
        if(missing[j, i] == false)
        {
          sumOfItems = sumOfItems + values[j, i];
          numberOfInstances++;
        }
      }
      return sumOfItems / numberOfInstances;
    }

    /// <summary>
    /// Builds the starting parameter matrix in the swept-on-0 layout used throughout: [0,0] = -1,
    /// [0,j] = [j,0] = observed mean of feature j-1, 1 on the rest of the diagonal and 0 elsewhere.
    /// Example with two features whose means are 2 and 5: rows {-1,2,5}, {2,1,0}, {5,0,1}.
    /// </summary>
    public void generateTethaMatrix()
    {
      TethaMatrix = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];

      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
          TethaMatrix[i, j] = 0;

      TethaMatrix[0, 0] = -1;
      for (int i = 1; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        TethaMatrix[i, i] = 1;
        TethaMatrix[i, 0] = calculateMean(i-1);
        TethaMatrix[0, i] = TethaMatrix[i, 0];
      }
    }

    /// <summary>
    /// Groups rows by their exact missing pattern by comparing each row with every pattern found so
    /// far; Smatrix is sized for the worst case of one pattern per row, and uniqPatternCounter[k]
    /// collects the row indices of pattern k in row order.
    /// </summary>
    public void createRMatrix()
    {
      Smatrix = new bool[dataTable.InstanceCount, dataTable.FeaturesInfo.Count];
      uniqPatternCounter = new List<int>[dataTable.InstanceCount];

      // calculate number of uniq matrixes
      numberOfUniqPatterns = 0;
      for (int i = 0; i < dataTable.InstanceCount; i++)
      {
        bool exists = false;
        int k;
        for (k = 0; k < numberOfUniqPatterns; k++)
        {
          int counter = 0;
          for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
          {
            if(Smatrix[k, j] == missing[i, j])
            {
              counter++;
            }
          }

          if(counter == dataTable.FeaturesInfo.Count)
          {
            exists = true;
            break;
          }
        }

        if(exists == false)
        {
          for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
          {
            Smatrix[numberOfUniqPatterns, j] = missing[i, j];
          }
          if(uniqPatternCounter[numberOfUniqPatterns] == null)
            uniqPatternCounter[numberOfUniqPatterns] = new List<int>();
          uniqPatternCounter[numberOfUniqPatterns].Add(i);
          numberOfUniqPatterns++;
        }
        else
        {
          uniqPatternCounter[k].Add(i);
        }
      }

      // The flip must come after all rows are grouped, because the comparison above expects stored
      // rows to hold missing flags; afterwards true means observed. Example: rows flagged {F,T},
      // {F,T}, {T,F} give two patterns, rows {0,1} and {2}, stored as {T,F} and {F,T}.
      for (int i = 0; i < numberOfUniqPatterns; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
          Smatrix[i, j] = !Smatrix[i, j];
      }
    }

    /// <summary>
    /// Lists for each pattern its observed (OMatrix) and missing (MMatrix) features in ascending
    /// order; these are 0-based feature indices, so code that indexes the bordered matrices adds 1.
    /// </summary>
    public void createMatrixes()
    {
      OMatrix = new List<int>[numberOfUniqPatterns];
      MMatrix = new List<int>[numberOfUniqPatterns];

      for (int i = 0; i < numberOfUniqPatterns; i++)
      {
        OMatrix[i] = new List<int>();
        MMatrix[i] = new List<int>();
        for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
        {
          //true means there is a value in there
          if (Smatrix[i, j] == true)
          {
            OMatrix[i].Add(j);
          }
          else
          {
            MMatrix[i].Add(j);
          }
        }
      }
    }

    /// <summary>
    /// Per pattern, sums over its rows: [0,0] is the row count, [0,k] the sum of feature k-1, [j,k]
    /// the sum of products; entries below the diagonal mirror those above.
    /// </summary>
    public void createTMatrix()
    {
      TMatrix = new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];

      for (int i = 0; i < numberOfUniqPatterns; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
        {
          for (int k = 0; k < dataTable.FeaturesInfo.Count + 1; k++)
          {
            if (j == 0 && k == 0)
            {
              // The border corner holds the number of rows in this pattern.
              TMatrix[i, j, k] = uniqPatternCounter[i].Count;
              continue;
            }

            if (j == k)
            {
              for (int l = 0; l < uniqPatternCounter[i].Count; l++)
              {
                // Values stored in missing cells also enter these sums; generateTobsMatrix later
                // cancels every entry that involves a missing feature.
                TMatrix[i, j, k] = TMatrix[i, j, k] + values[uniqPatternCounter[i][l], k -1] * values[uniqPatternCounter[i][l], k - 1];
              }
            }
            else if(k < j)
            {
              // Row k was finished in an earlier pass of the j loop, so the mirrored upper entry
              // is already complete.
              TMatrix[i, j, k] = TMatrix[i, k, j];
            }
            else
            {
              if(j == 0)
              {
                for (int l = 0; l < uniqPatternCounter[i].Count; l++)
                {
                  TMatrix[i, j, k] = TMatrix[i, j, k] + values[uniqPatternCounter[i][l], k - 1];
                }
              }
              else
              {
                for (int l = 0; l < uniqPatternCounter[i].Count; l++)
                {
                  TMatrix[i, j, k] = TMatrix[i, j, k] + values[uniqPatternCounter[i][l], j - 1] * values[uniqPatternCounter[i][l], k - 1];
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes every row and column of a missing feature from each pattern's T, then sums what
    /// remains over all patterns, so TobsMatrix holds counts, sums and cross-products of observed
    /// values only. Example: if feature 1 is missing in a pattern, row and column 2 of that
    /// pattern's contribution become zero, including the sum at [0,2].
    /// </summary>
    public void generateTobsMatrix()
    {
      float[,,] Tobs = new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      float[,,] Tmiss = new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      TobsMatrix = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];

      for (int i = 0; i < numberOfUniqPatterns; i++)
      {
        for (int j = 0; j < MMatrix[i].Count; j++)
        {
          for (int k = 0; k < dataTable.FeaturesInfo.Count + 1; k++)
          {
            // Tmiss takes only these missing rows and columns and stays 0 elsewhere, so Tobs
            // equals T outside them.
            Tmiss[i, MMatrix[i][j] + 1, k] = TMatrix[i, MMatrix[i][j] + 1, k];
            Tmiss[i, k, MMatrix[i][j] + 1] = TMatrix[i, k, MMatrix[i][j] + 1];
          }
        }

        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
        {
          for (int k = 0; k < dataTable.FeaturesInfo.Count + 1; k++)
          {
            Tobs[i, j, k] = TMatrix[i, j, k] - Tmiss[i, j, k];
            // The first pattern assigns and later ones add; with no patterns TobsMatrix stays all
            // zero.
            if(i == 0)
            {
              TobsMatrix[j, k] = Tobs[i, j, k];
            }
            else
            {
              TobsMatrix[j, k] += Tobs[i, j, k];
            }
          }
        }
      }
    }

    /// <summary>
    /// Sweeps the scaled matrix on pivot k into a new array: off-pivot entries become a_ij -
    /// a_ik*a_kj/a_kk, the pivot row and column become a_ki/a_kk, and the pivot becomes -1/a_kk. A
    /// zero pivot gives infinities or NaN, because float division does not throw. Example: scaling
    /// Wprime by 1/n and sweeping on 0 turns [0,0]=1, [0,j]=mean and [j,k]=mean product into -1,
    /// the mean and the covariance.
    /// </summary>
    public float[,] SWP(int k, float[,] matrix, float multiplier)
    {
      float[,] intermediateMatrix = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      float[,] result = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      //We should find intermediate matrix
      //the lowest with the formula

      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
        {
          intermediateMatrix[i, j] = multiplier * matrix[i, j];
        }
      }

      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
        {
          if(i != k && j != k)
          {
            result[i, j] = intermediateMatrix[i, j] - intermediateMatrix[i, k] * intermediateMatrix[k, j] / intermediateMatrix[k, k];
          }
        }
      }


      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        if(i != k)
        {
          result[k, i] = intermediateMatrix[k, i] / intermediateMatrix[k, k];
          result[i, k] = intermediateMatrix[i, k] / intermediateMatrix[k, k];
        }
      }


      result[k, k] = (-1) / intermediateMatrix[k, k];
      return result;
    }

    /// <summary>
    /// Reverse sweep, which undoes SWP on pivot k: the off-pivot update is the same, but the pivot
    /// row and column take the negated ratios.
    /// </summary>
    public float[,] RSW(int k, float[,] matrix, float multiplier)
    {
      float[,] result = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];

      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
        {
          if (i != k && j != k)
          {
            result[i, j] = matrix[i, j] - matrix[i, k] * matrix[k, j] / matrix[k, k];
          }
        }
      }


      for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
      {
        if (i != k)
        {
          result[k, i] = (-matrix[k, i]) / matrix[k, k];
          result[i, k] = (-matrix[i, k]) / matrix[k, k];
        }
      }

      result[k, k] = (-1) / matrix[k, k];
      return result;
    }


    public void SetMachineBase(IMachineBase _modelBase)
    {
      modelBase = _modelBase;
    }

    /// <summary>
    /// SetMachineBase must come first; the filled clone is stored for FilledDataTable.
    /// </summary>
    public void Run(ref bool shouldTerminate)
    {
      IDataTable dataset = modelBase.GetInput("Dataset") as IDataTable;

      fs = dataset.FeatureStatistics;
      filledDataTable = (IDataTable)Transform(dataset);
    }

    public IDataSet FilledDataTable
    {
      get
      {
        return filledDataTable;
      }
    }


    /// <summary>
    /// Replaces every state field left by any earlier call, so each call starts from the new table.
    /// </summary>
    public IDataSet Transform(IDataSet dataSet)
    {
      dataTable = dataSet as IDataTable;

      IDataTableBuilder tableBuilder = (IDataTableBuilder)dataTable.GetBuilder();
      tableBuilder.CloneFrom(dataTable);

      // Later writes go to the builder's arrays, and Build turns those arrays into the result.
      values = tableBuilder.Values;
      missing = tableBuilder.Missing;

      // Holds the latest prediction for each missing cell; each pass overwrites it, so only the
      // last pass reaches the table.
      float[,] itemPrime = new float[dataTable.InstanceCount, dataTable.FeaturesInfo.Count];

      ///// MACHINE STARTS /////
      generateTethaMatrix();
      // Each step reads fields that the one before it set, so this order is required.
      createRMatrix();
      createMatrixes();
      createTMatrix();
      generateTobsMatrix();

      // W is soon replaced by TethaMatrix; sweeps return new arrays, so TethaMatrix itself never
      // changes.
      float[,] W = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      float[,] Wprime = new float[dataTable.FeaturesInfo.Count + 1, dataTable.FeaturesInfo.Count + 1];
      float[] W0Vs = new float[dataTable.FeaturesInfo.Count + 1];

      //Initialize W
      W = TethaMatrix;

      // Runs a fixed fifty passes with no convergence test; each pass ends by turning Wprime into
      // the next parameter matrix with SWP on 0 and a 1/n scale, as traced at SWP. With zero rows
      // that scale is infinite.
      for (int itter = 0; itter < 50; itter++)
      {
        //Initialize W'
        for (int i = 0; i < dataTable.FeaturesInfo.Count + 1; i++)
        {
          for (int j = 0; j < dataTable.FeaturesInfo.Count + 1; j++)
          {
            // Each pass restarts from the observed statistics; the expected parts for missing
            // cells are added below.
            Wprime[i, j] = TobsMatrix[i, j];
          }
        }

        //step 2
        for (int k = 0; k < numberOfUniqPatterns; k++)
        {
          // Sets W for pattern k: observed features are swept (negative diagonal) and missing ones
          // unswept (positive diagonal). W[0,m] and W[o,m] then give the intercept and slopes of
          // missing m on observed o, and the missing block gives the conditional covariance. The
          // sign test skips features already in the right state.
          for (int j = 1; j < dataTable.FeaturesInfo.Count + 1; j++)
          {
            //field O includes S and the values there
            if (Smatrix[k, j - 1] && W[j, j] > 0)
            {
              W = SWP(j, W, 1);
            }

            if (Smatrix[k, j -1] == false && W[j, j] < 0)
            {
              W = RSW(j, W, 1);
            }
          }

          //step 3
          for (int i = 0; i < uniqPatternCounter[k].Count; i++)
          {
            for (int j = 0; j < MMatrix[k].Count; j++)
            {
              // Predicted value of missing feature m for this row: intercept plus each slope times
              // the row's observed value. A row with nothing observed gets the intercept alone.
              W0Vs[MMatrix[k][j] + 1] = W[0, MMatrix[k][j] + 1];

              for (int c = 0; c < OMatrix[k].Count; c++)
              {
                W0Vs[MMatrix[k][j] + 1] += W[OMatrix[k][c] + 1, MMatrix[k][j] + 1] * values[uniqPatternCounter[k][i], OMatrix[k][c]];
              }
            }

            //step 4
            for (int j = 0; j < MMatrix[k].Count; j++)
            {
              // Adds the expected first-order sum to both mirrored border cells.
              Wprime[0, MMatrix[k][j] + 1] += W0Vs[MMatrix[k][j] + 1];
              Wprime[MMatrix[k][j] + 1, 0] += W0Vs[MMatrix[k][j] + 1];

              for (int c = 0; c < OMatrix[k].Count; c++)
              {
                // An observed-by-missing cross-product uses the observed value times the
                // prediction, added in both orientations.
                Wprime[OMatrix[k][c] + 1, MMatrix[k][j] + 1] += W0Vs[MMatrix[k][j] + 1] * values[uniqPatternCounter[k][i], OMatrix[k][c]];
                Wprime[MMatrix[k][j] + 1, OMatrix[k][c] + 1] += W0Vs[MMatrix[k][j] + 1] * values[uniqPatternCounter[k][i], OMatrix[k][c]];
              }

              // The expected product of two missing values is their conditional covariance plus
              // the product of their predictions.
              for (int c = 0; c < MMatrix[k].Count; c++)
              {
                // Every pair of the missing block, so Wprime stays symmetric like T.
                Wprime[MMatrix[k][c] + 1, MMatrix[k][j] + 1] +=  (W[MMatrix[k][c] + 1, MMatrix[k][j] + 1] + (W0Vs[MMatrix[k][c] + 1] * W0Vs[MMatrix[k][j] + 1]));
              }
            }

            for (int j = 0; j < MMatrix[k].Count; j++)
            {
              // Saves this row's predictions; a later pass replaces them.
              itemPrime[uniqPatternCounter[k][i], MMatrix[k][j]] = W0Vs[MMatrix[k][j] + 1];
            }
          }
        }

        //Step 5.1
        W = SWP(0, Wprime, 1.0f / dataTable.InstanceCount);
      }

      //step 5.2
      for (int i = 0; i < dataTable.InstanceCount; i++)
      {
        for (int j = 0; j < dataTable.FeaturesInfo.Count; j++)
        {
          // Only flagged cells change: they take the last pass's prediction and are marked
          // observed, while observed cells keep their values.
          if (missing[i, j] == true)
          {
            values[i, j] = itemPrime[i, j];
            missing[i, j] = false;
          }
        }
      }

      // Returns the filled clone.
      return tableBuilder.Build();
    }
  }
}
