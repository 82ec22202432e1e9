/*
 * Fills missing cells of a data table by data augmentation under a multivariate normal model,
 * running exactly 20 rounds. SetMachineBase must come before Run, which reads the Dataset input
 * and passes it to Transform. Transform clones the input into a builder, then builds, in order,
 * the starting parameters, the row groups sharing a missingness pattern, each pattern's observed
 * and missing feature lists, per-pattern sums and the pooled observed-only sums. Each step reads
 * fields set by the earlier ones. Each round sweeps the parameters to regress a pattern's missing
 * features on its observed ones, draws imputed values with correlated normal noise, and
 * re-estimates means and covariances from the completed sums.
 */
using System;
using System.Collections.Generic;

namespace Brivodex
{
	[Machine("MDDataAugmentation", typeof(MDDataAugmentationConfig))]
	public class MDDataAugmentation : IMachine, IDataSetTransformer, IOutput, IBrivodex
	{
		/// <summary>
		/// Null until Run has completed.
		/// </summary>
		public IDataSet FilledDataTable { get { return filledDataTable; } }

		IMachineBase modelBase;
		FeatureStat[] fs;
		/// <summary>
		/// Taken from the builder in Transform; imputation writes into these and clears the flags
		/// of filled cells.
		/// </summary>
		float[,] values;
		bool[,] missing;
		IDataTable dataTable;

		/// <summary>
		/// Rows below this count in Smatrix and uniqPatternCounter hold patterns; the rest stay
		/// unused.
		/// </summary>
		int numberOfUniqPatterns;
		/// <summary>
		/// One row per pattern, true where the feature is observed once createRMatrix has inverted
		/// it.
		/// </summary>
		bool[,] Smatrix;
		/// <summary>
		/// Row indices of each pattern, in ascending row order.
		/// </summary>
		List<int>[] uniqPatternCounter;
		List<int>[] OMatrix; //observed positions
		List<int>[] MMatrix; //missing positions
		/// <summary>
		/// Per-pattern (p+1)x(p+1) sums, p being the feature count; index 0 is the constant term
		/// and feature f sits at index f+1.
		/// </summary>
		float[,,] TMatrix;
		/// <summary>
		/// Sums pooled over patterns, keeping only entries whose indices are both observed.
		/// </summary>
		float[,] TobsMatrix;
		/// <summary>
		/// Starting parameters in swept form: corner -1, means on the border, covariances inside.
		/// </summary>
		float[,] TethaMatrix;

		IDataTable filledDataTable;

		/// <summary>
		/// Averages only rows not flagged missing; if every row is missing it returns 0/0, which is
		/// NaN for floats.
		/// </summary>
		public float calculateMean(int i){
			int countNotMissing=0;
			float sum=0;
			for(int j=0; j<dataTable.InstanceCount; j++){
				if(missing[j,i]==false){
					sum+=values[j,i];
					countNotMissing++;
				}
			}
			return sum/countNotMissing;
		}

		/// <summary>
		/// Identity covariance with observed-data means on the border, already in the state where
		/// index 0 is swept. Example with means 2 and 5: row 0 is (-1, 2, 5) and the diagonal below
		/// it is 1, 1.
		/// </summary>
		public void generateTethaMatrix(){
			TethaMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					TethaMatrix[i,j]=0.0f;
				}
			}
			TethaMatrix[0,0]=-1;
			for(int i=1; i<dataTable.FeaturesInfo.Count+1; i++){
				TethaMatrix[i,i]=1;
				TethaMatrix[i,0]=calculateMean(i-1);
				TethaMatrix[0,i]=TethaMatrix[i,0];
			}
		}

		/// <summary>
		/// Matches each row against every pattern seen so far on all p flags, so cost grows with
		/// rows times patterns times features; Smatrix is sized for the worst case of one pattern
		/// per row.
		/// </summary>
		public void createRMatrix(){
			Smatrix=new bool[dataTable.InstanceCount, dataTable.FeaturesInfo.Count];
			uniqPatternCounter=new List<int>[dataTable.InstanceCount];
			numberOfUniqPatterns=0;
			for(int i=0; i<dataTable.InstanceCount; i++){
				Console.Write(i+" ");
				bool uniqPatternFlag=false;
				int j;
				for(j=0; j<numberOfUniqPatterns; j++){
					int matches=0;
					for(int k=0; k<dataTable.FeaturesInfo.Count; k++){
						if(Smatrix[j,k]==missing[i,k]){
							matches++;
						}
					}
					if(matches==dataTable.FeaturesInfo.Count){
						uniqPatternFlag=true; // uniqpattern found
						break;
					}
				}
				if(uniqPatternFlag==false){
					//add new unique pattern
					for(int k=0; k<dataTable.FeaturesInfo.Count; k++){
						Smatrix[numberOfUniqPatterns, k]=missing[i,k];
					}
					if(uniqPatternCounter[numberOfUniqPatterns]==null){
						uniqPatternCounter[numberOfUniqPatterns]=new List<int>();
					}
					uniqPatternCounter[numberOfUniqPatterns].Add(i);
					numberOfUniqPatterns++;
					Console.WriteLine("not found");
				}else{
					uniqPatternCounter[j].Add(i);
					Console.WriteLine("found");
				}
			}
			//reverse it as there are initially 1's for missing and 0's for observed
			for(int i=0; i<numberOfUniqPatterns; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count; j++){
					Smatrix[i,j]=!Smatrix[i,j];
				}
			}

			// Console listing of each pattern and its rows.
			for(int i=0; i<numberOfUniqPatterns; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count; j++){
					Console.Write(Smatrix[i,j]+", ");
				}
				Console.Write("Samples : ");
				for(int j=0; j<uniqPatternCounter[i].Count; j++){
					Console.Write(uniqPatternCounter[i][j]+", ");
				}
				Console.WriteLine();
			}
		}

		/// <summary>
		/// Both lists come out ascending because j runs upward, which CHOL and the noise step in
		/// Transform rely on.
		/// </summary>
		public void createMatrixes(){
			OMatrix=new List<int>[numberOfUniqPatterns];
			MMatrix=new List<int>[numberOfUniqPatterns];

			for(int i=0; i<numberOfUniqPatterns; i++){
				OMatrix[i]=new List<int>();
				MMatrix[i]=new List<int>();
				for(int j=0; j<dataTable.FeaturesInfo.Count; j++){
					if(Smatrix[i,j]==true){
						OMatrix[i].Add(j);
					}else{
						MMatrix[i].Add(j);
					}
				}
			}

			for(int i=0; i<numberOfUniqPatterns; i++){
				Console.Write("M["+i+"] = (");
				for(int j=0; j<MMatrix[i].Count; j++){
					Console.Write(MMatrix[i][j]+", ");
				}
				Console.WriteLine(")");

				Console.Write("O["+i+"] = (");
				for(int j=0; j<OMatrix[i].Count; j++){
					Console.Write(OMatrix[i][j]+", ");
				}
				Console.WriteLine(")");
			}
		}
		/// <summary>
		/// Per-pattern sufficient statistics over the raw values. [0,0] is the row count, [0,k]
		/// holds sums and [j,k] holds cross-products; entries with k&lt;j mirror those above the
		/// diagonal. Example: two rows with feature 0 = 1 and 3 give [0,1]=4 and
		/// [1,1]=10.
		/// </summary>
		public void createTMatrix(){
			TMatrix=new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			for(int i=0; i<numberOfUniqPatterns; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					Console.Write("( ");
					for(int k=0; k<dataTable.FeaturesInfo.Count+1; k++){
						if(j==0 && k==0){
							TMatrix[i,j,k]=uniqPatternCounter[i].Count;
						}else if(j==k){
							for(int m=0; m<uniqPatternCounter[i].Count; m++){
									// Products use raw values, including cells flagged missing;
									// generateTobsMatrix later drops every entry touching a
									// missing feature.
									TMatrix[i,j,k]+=(values[uniqPatternCounter[i][m], k-1]*values[uniqPatternCounter[i][m], k-1]);
								}
						}else if(k<j){
							// The mirror above the diagonal is already filled, because row k is
							// computed before row j.
							TMatrix[i,j,k]=TMatrix[i,k,j];
						}else if(j==0){
							for(int m=0; m<uniqPatternCounter[i].Count; m++){
								TMatrix[i,j,k]+=values[uniqPatternCounter[i][m], k-1];
							}
						}else{
							for(int m=0; m<uniqPatternCounter[i].Count; m++){
								TMatrix[i,j,k]+=(values[uniqPatternCounter[i][m], j-1]*values[uniqPatternCounter[i][m], k-1]);
							}
						}
						Console.Write(TMatrix[i,j,k]+"\t");
					}
					Console.WriteLine(")");
				}
			}
		}

		/// <summary>
		/// Tmiss copies every entry in a row or column of a missing feature, so Tobs = T - Tmiss
		/// keeps only constant and observed-observed entries, which are then added over patterns.
		/// Example with p=2 and feature 1 missing: row and column 2 become zero, leaving [0,0],
		/// [0,1], [1,1] and their mirrors.
		/// </summary>
		public void generateTobsMatrix(){
			float[,,] Tobs=new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[,,] Tmiss=new float[numberOfUniqPatterns, dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];

			TobsMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];

			for(int i=0; i<numberOfUniqPatterns; i++){
				Console.WriteLine("----------------------------------------------------------------------");
				for(int j=0; j<MMatrix[i].Count; j++){
					for(int k=0; k<dataTable.FeaturesInfo.Count+1; k++){
						Tmiss[i,MMatrix[i][j]+1,k]=TMatrix[i,MMatrix[i][j]+1,k];
						Tmiss[i,k,MMatrix[i][j]+1]=TMatrix[i,k,MMatrix[i][j]+1];

					}
				}

				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					Console.Write("(");
					for(int k=0; k<dataTable.FeaturesInfo.Count+1; k++){
						Console.Write(Tmiss[i,j,k]+"\t");
					}
					Console.WriteLine(")");
				}

				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					for(int k=0; k<dataTable.FeaturesInfo.Count+1; k++){
						Tobs[i,j,k]=TMatrix[i,j,k] - Tmiss[i,j,k];
						// The first pattern assigns and later ones add; with no patterns
						// TobsMatrix stays all zero.
						if(i==0){
							TobsMatrix[j,k]=Tobs[i,j,k];
						}else{
							TobsMatrix[j,k]+=Tobs[i,j,k];
						}
					}
				}
			}

			Console.WriteLine("----------------------------------------------------------------------");
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				Console.Write("(");
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					Console.Write(TobsMatrix[i,j]+"\t");
				}
				Console.WriteLine(")");
			}

			Console.WriteLine("----------------------------------------------------------------------");
		}

		/// <summary>
		/// Sweep on pivot k of the scaled matrix, returned as a new array. Off-pivot entries
		/// subtract the pivot's outer product, the pivot row and column are divided by the pivot,
		/// and the pivot becomes -1/M[k,k], so a positive diagonal turns negative, which Transform
		/// uses to tell swept indices. A zero pivot gives infinities or NaN. Example: pivot 2 with
		/// a row entry 4 gives 2 there and a pivot of -0.5.
		/// </summary>
		public float[,] SWP(int k, float[,] matrix, float multiplier){
			float[,] MM=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[,] M=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];

			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					M[i,j]=multiplier*matrix[i,j];
				}
			}
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					if(!(i==k || j==k)){
						MM[i,j]=M[i,j] - M[i,k]*M[k,j]/M[k,k];
					}
				}
			}
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				if(i!=k){
					MM[k,i]=M[k,i]/M[k,k];
					MM[i,k]=M[i,k]/M[k,k];
				}
			}
			MM[k,k]=-1/M[k,k];
			return MM;
		}

		/// <summary>
		/// Reverse sweep: same off-pivot update, but the pivot row and column are negated after
		/// division, so applying SWP then RSW on the same index restores the matrix.
		/// </summary>
		public float[,] RSW(int k, float[,] matrix, float multiplier){
			float[,] MM=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					if(!(i==k || j==k)){
						MM[i,j]=matrix[i,j] - matrix[i,k]*matrix[k,j]/matrix[k,k];
					}
				}
			}
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				if(i!=k){
					MM[k,i]=-matrix[k,i]/matrix[k,k];
					MM[i,k]=-matrix[i,k]/matrix[k,k];
				}
			}
			MM[k,k]=-1/matrix[k,k];
			return MM;
		}

		/// <summary>
		/// Upper Cholesky factor of the scaled submatrix on the pattern's missing features, at
		/// their +1 indices, with other entries left zero. Each diagonal is the square root of T's
		/// diagonal minus the squares above it in its column; entries to its right subtract earlier
		/// products and divide by it, so ascending MMatrix makes earlier rows ready first. A
		/// negative remainder yields NaN. Example: one missing feature with residual variance 4
		/// gives 2.
		/// </summary>
		public float[,] CHOL(int sample, float[,] matrix1, float multiplier){
			float[,] UMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[,] T=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
				for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
					T[i,j]=multiplier*matrix1[i,j];
				}
			}
			for(int j=0; j<MMatrix[sample].Count; j++){
				float sum=0;
				for(int k=0; k<MMatrix[sample].Count; k++){
					if(MMatrix[sample][k]<MMatrix[sample][j]){
						sum+=(UMatrix[MMatrix[sample][k]+1,MMatrix[sample][j]+1]*UMatrix[MMatrix[sample][k]+1,MMatrix[sample][j]+1]);
					}
				}
				UMatrix[MMatrix[sample][j]+1,MMatrix[sample][j]+1]=(float)Math.Sqrt(T[MMatrix[sample][j]+1,MMatrix[sample][j]+1]-sum);
				for(int k=0; k<MMatrix[sample].Count; k++){
					if(MMatrix[sample][k]>MMatrix[sample][j]){
						float sum1=0;
						for(int m=0; m<MMatrix[sample].Count; m++){
							if(MMatrix[sample][m]<MMatrix[sample][j]){
								sum1+=(UMatrix[MMatrix[sample][m]+1,MMatrix[sample][j]+1]*UMatrix[MMatrix[sample][m]+1,MMatrix[sample][k]+1]);
							}
						}
						UMatrix[MMatrix[sample][j]+1,MMatrix[sample][k]+1]=(1/UMatrix[MMatrix[sample][j]+1,MMatrix[sample][j]+1])*(T[MMatrix[sample][j]+1,MMatrix[sample][k]+1]-sum1);
					}
				}
			}
			return UMatrix;
		}

		public void SetMachineBase(IMachineBase _modelBase)
		{
			modelBase = _modelBase;
		}

		public void Run(ref bool shouldTerminate)
		{
			IDataTable inputTable = modelBase.GetInput("Dataset") as IDataTable;
			this.fs = inputTable.FeatureStatistics;
			filledDataTable = Transform (inputTable) as IDataTable;
		}

		public IDataSet Transform(IDataSet dataSet)
		{
			// Values and missing belong to the builder, so the imputed cells end up in what Build
			// returns.
			dataTable = dataSet as IDataTable;
			IDataTableBuilder dataBuilder = dataTable.GetBuilder() as IDataTableBuilder;
			dataBuilder.CloneFrom (dataTable);
			values = dataBuilder.Values;
			missing = dataBuilder.Missing;

			generateTethaMatrix();
			createRMatrix();
			createMatrixes();
			createTMatrix();
			generateTobsMatrix();

			// Unseeded, so imputed values differ between runs.
			Random R=new Random();

			float[,] sweptMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[,] UMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[,] sumsMatrix=new float[dataTable.FeaturesInfo.Count+1, dataTable.FeaturesInfo.Count+1];
			float[] yi=new float[dataTable.FeaturesInfo.Count+1];

			// SWP and RSW return new arrays, so TethaMatrix itself is never written.
			sweptMatrix=TethaMatrix;

			// Each round imputes from the current parameters, then re-estimates them; there is no
			// convergence test.
			for(int iter=0; iter<20; iter++){
				//E-Step
				for(int i=0; i<dataTable.FeaturesInfo.Count+1; i++){
					for(int j=0; j<dataTable.FeaturesInfo.Count+1; j++){
						sumsMatrix[i,j]=TobsMatrix[i,j];
					}
				}

				for(int sample=0; sample<numberOfUniqPatterns; sample++){
					for(int k=1; k<dataTable.FeaturesInfo.Count+1; k++){
						// Observed features not yet swept get swept and swept missing ones get
						// reverse-swept; the state carries over between patterns. Afterwards row 0
						// and the observed rows of a missing feature's column hold its regression
						// intercept and coefficients, and the missing block holds residual
						// covariances.
						if(Smatrix[sample, k-1] && sweptMatrix[k,k]>0){
							sweptMatrix=SWP(k, sweptMatrix, 1);
						}
						if(!Smatrix[sample, k-1] && sweptMatrix[k,k]<0){
							sweptMatrix=RSW(k, sweptMatrix, 1);
						}
					}

					// Gives the noise the residual correlation between missing features.
					UMatrix=CHOL(sample, sweptMatrix, 1);

					for(int j=0; j<uniqPatternCounter[sample].Count; j++){
						for(int k=0; k<MMatrix[sample].Count; k++){
							// Intercept plus coefficients times observed values. The flag is
							// cleared, but patterns were set before the loop, so later rounds
							// still treat these cells as missing.
							values[uniqPatternCounter[sample][j],MMatrix[sample][k]]=sweptMatrix[0,MMatrix[sample][k]+1];
							missing[uniqPatternCounter[sample][j],MMatrix[sample][k]]=false;
							for(int m=0; m<OMatrix[sample].Count; m++){
								values[uniqPatternCounter[sample][j],MMatrix[sample][k]]+=sweptMatrix[OMatrix[sample][m]+1,MMatrix[sample][k]+1]*values[uniqPatternCounter[sample][j],OMatrix[sample][m]];
							}

							// Standard normal noise term (Box-Muller from two NextDouble draws),
							// combined through the factor from CHOL.
							yi[MMatrix[sample][k]+1]=(float)(Math.Sqrt(-2*Math.Log(1-R.NextDouble()))*Math.Cos(2*Math.PI*R.NextDouble()));
							// Adds the k-th entry of U transposed times the noise; yi at smaller
							// missing indices was drawn earlier in this same row, since MMatrix is
							// ascending.
							for(int m=0; m<MMatrix[sample].Count; m++){
								if(MMatrix[sample][m]<=MMatrix[sample][k]){
									values[uniqPatternCounter[sample][j],MMatrix[sample][k]]+=UMatrix[MMatrix[sample][m]+1,MMatrix[sample][k]+1]*yi[MMatrix[sample][m]+1];
								}
							}

							// Adds the completed value to the border sums, to products with
							// observed features in both orders, and to products with missing
							// features up to k, already imputed for this row.
							sumsMatrix[0,MMatrix[sample][k]+1]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]);
							sumsMatrix[MMatrix[sample][k]+1,0]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]);
							for(int m=0; m<OMatrix[sample].Count; m++){
								sumsMatrix[OMatrix[sample][m]+1,MMatrix[sample][k]+1]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]*values[uniqPatternCounter[sample][j],OMatrix[sample][m]]);
								sumsMatrix[MMatrix[sample][k]+1,OMatrix[sample][m]+1]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]*values[uniqPatternCounter[sample][j],OMatrix[sample][m]]);
							}
							for(int m=0; m<MMatrix[sample].Count; m++){
								if(MMatrix[sample][m]<=MMatrix[sample][k]){
									sumsMatrix[MMatrix[sample][m]+1,MMatrix[sample][k]+1]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]*values[uniqPatternCounter[sample][j],MMatrix[sample][m]]);
								}
								// Strictly below: [k,k] was added once above, and each
								// off-diagonal pair is added in both orders when its larger index
								// is reached.
								if(MMatrix[sample][m]<MMatrix[sample][k]){
									sumsMatrix[MMatrix[sample][k]+1,MMatrix[sample][m]+1]+=(values[uniqPatternCounter[sample][j],MMatrix[sample][k]]*values[uniqPatternCounter[sample][j],MMatrix[sample][m]]);
								}
							}
						}
					}
				}
				// Divides the sums by the row count and sweeps index 0, which turns them into means
				// and covariances, then sweeps indices 1..p in turn; the next round's sign checks
				// bring each feature back to its pattern's state. An InstanceCount of zero gives a
				// float division by zero.
				sweptMatrix=SWP(0, sumsMatrix, 1/(float)dataTable.InstanceCount);
				for(int k=1; k<dataTable.FeaturesInfo.Count+1; k++){
					//only done to eradicate non-invertable matrixes. 
					sweptMatrix=SWP(k, sweptMatrix, 1);
				}
			}
			// Holds the last round's imputed values.
			return dataBuilder.Build ();
		}
	}
}
