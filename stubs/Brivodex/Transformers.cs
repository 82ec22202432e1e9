// Stand-in for the host framework: standardization, discretization, feature rankings and the
// feature selector.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivodex
{
	public class EqWDiscretizerConfig : HostConfig
	{
		public int K { get; set; } = 5;

		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareOutput("Dataset", "Dataset", new Type[] { typeof(IDataTable) });
		}
	}

	public class RankingFScoreConfig : HostConfig
	{
		public int SelectionSize { get; set; } = 1;

		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareOutput("Feature Ranking", "Ranking", new Type[] { typeof(IFeatureRanking) });
		}
	}

	public class RankingBattitiConfig : RankingFScoreConfig
	{
		public double Beta { get; set; } = 0.5;
	}

	/// <summary>
	/// Helpers over the columns of a table, shared by the transformers, rankings and classifiers.
	/// </summary>
	static class Columns
	{
		internal static int[] All(DataTableWithTargets t)
		{
			return Enumerable.Range(0, t.FeaturesCount).ToArray();
		}

		/// <summary>
		/// The present values of feature j, of class c only when c is not negative.
		/// </summary>
		internal static IEnumerable<float> Present(DataTableWithTargets t, int j, int c = -1)
		{
			return Enumerable.Range(0, t.InstanceCount).Where(i => !t.Missings[i, j] && (c < 0 || t.Class(i) == c)).Select(i => t.Values[i, j]);
		}

		/// <summary>
		/// The count, the mean (0 when empty) and the sum of squared deviations from the mean.
		/// </summary>
		internal static (int n, double mean, double ss) Moments(IEnumerable<float> values)
		{
			List<float> v = values.ToList();
			double mean = v.Count == 0 ? 0 : v.Average(x => (double)x);
			return (v.Count, mean, v.Sum(x => (x - mean) * (x - mean)));
		}

		/// <summary>
		/// The given features of the table, in the given order, each present cell of an ordered
		/// feature j put through map(j, value); the classes are kept.
		/// </summary>
		internal static DataTableWithTargets Remake(DataTableWithTargets t, int[] ids, Func<int, float, float> map)
		{
			float[,] values = new float[t.InstanceCount, ids.Length];
			bool[,] missings = new bool[t.InstanceCount, ids.Length];
			for (int i = 0; i < t.InstanceCount; i++)
				for (int a = 0; a < ids.Length; a++) {
					int j = ids[a];
					missings[i, a] = t.Missings[i, j];
					values[i, a] = t.Features[j].Ordered && !missings[i, a] ? map(j, t.Values[i, j]) : t.Values[i, j];
				}
			return new DataTableWithTargets(ids.Select(j => t.Features[j]).ToArray(), values, missings, t.Classes);
		}

		/// <summary>
		/// Each ordered feature cut into k bins of equal width from the min to the max of its present
		/// values, its values replaced by the bin codes 0..k-1.
		/// </summary>
		internal static DataTableWithTargets EqualWidth(DataTableWithTargets t, int k)
		{
			float[] min = All(t).Select(j => Present(t, j).DefaultIfEmpty().Min()).ToArray();
			float[] max = All(t).Select(j => Present(t, j).DefaultIfEmpty().Max()).ToArray();
			return Remake(t, All(t), (j, v) => max[j] > min[j] ? Math.Min(k - 1, (float)Math.Floor(k * (v - min[j]) / (max[j] - min[j]))) : 0);
		}
	}

	public class StandardizationConfig : HostConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareOutput("Dataset", "Dataset", new Type[] { typeof(IDataTable) });
			confBuilder.DeclareOutput("Standardizer", null, new Type[] { typeof(IDataSetTransformer) });
		}
	}

	/// <summary>
	/// Shifts and scales each ordered feature to mean 0 and deviation 1 over the present values of
	/// the training table (a zero deviation leaves the scale 1); as the "Standardizer" it does the
	/// same to another table.
	/// </summary>
	[Machine("Standardization", typeof(StandardizationConfig))]
	[Machine("Standardization ToyMachine", typeof(StandardizationConfig))]
	public class Standardization : HostMachine, IDataSetTransformer
	{
		(int n, double mean, double ss)[] moments;

		public IDataTable Dataset { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			DataTableWithTargets data = Input<DataTableWithTargets>("Dataset");
			moments = Columns.All(data).Select(j => Columns.Moments(Columns.Present(data, j))).ToArray();
			Dataset = (IDataTable)Transform(data);
		}

		public IDataSet Transform(IDataSet dataSet)
		{
			DataTableWithTargets t = (DataTableWithTargets)dataSet;
			return Columns.Remake(t, Columns.All(t), (j, v) =>
				(float)((v - moments[j].mean) / (moments[j].ss > 0 ? Math.Sqrt(moments[j].ss / moments[j].n) : 1)));
		}
	}

	[Machine("Equal Width Discretizer", typeof(EqWDiscretizerConfig))]
	public class EqualWidthDiscretizer : HostMachine
	{
		public IDataTable Dataset { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			Dataset = Columns.EqualWidth(Input<DataTableWithTargets>("Dataset"), Config<EqWDiscretizerConfig>().K);
		}
	}

	/// <summary>
	/// Features ranked greedily: each next one has the highest criterion given those already
	/// ranked (ties to the lower id); Value(i) is that criterion.
	/// </summary>
	public class FeatureRanking : IFeatureRanking
	{
		readonly List<int> ids = new List<int>();
		readonly List<double> values = new List<double>();

		internal FeatureRanking(int count, int selectionSize, Func<int, List<int>, double> criterion)
		{
			SelectionSize = selectionSize;
			while (ids.Count < count) {
				var best = Enumerable.Range(0, count).Except(ids).Select(j => (j, v: criterion(j, ids))).OrderByDescending(x => x.v).First();
				ids.Add(best.j);
				values.Add(best.v);
			}
		}

		public int RankingSize {
			get { return ids.Count; }
		}

		public int SelectionSize { get; }

		public int FeatureId(int i)
		{
			return ids[i];
		}

		public double Value(int i)
		{
			return values[i];
		}
	}

	/// <summary>
	/// "F-Score ranking": by F-score, the sum over classes of (class mean - mean)^2 over the sum of
	/// the classes' sample variances. "Battiti ranking" (MIFS): by the mutual information with the
	/// class less Beta times the sum of the mutual information with the features already ranked,
	/// ordered features cut into 10 equal-width bins. Present values only; nominal ones by code.
	/// </summary>
	[Machine("F-Score ranking", typeof(RankingFScoreConfig))]
	[Machine("Battiti ranking", typeof(RankingBattitiConfig))]
	public class FeatureRanker : HostMachine
	{
		public IFeatureRanking Ranking { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			DataTableWithTargets data = Input<DataTableWithTargets>("Dataset");
			RankingBattitiConfig battiti = Config<RankingFScoreConfig>() as RankingBattitiConfig;
			Func<int, List<int>, double> criterion;
			if (battiti == null) {
				double[] f = Columns.All(data).Select(j => FScore(data, j)).ToArray();
				criterion = (j, ranked) => f[j];
			} else {
				DataTableWithTargets d = Columns.EqualWidth(data, 10);
				Func<int, int, double> mi = (a, b) => MutualInformation(Enumerable.Range(0, d.InstanceCount)
					.Where(i => !d.Missings[i, a] && (b < 0 || !d.Missings[i, b]))
					.Select(i => (d.Values[i, a], b < 0 ? d.Class(i) : d.Values[i, b])).ToList());
				double[] withClass = Columns.All(d).Select(j => mi(j, -1)).ToArray();
				criterion = (j, ranked) => withClass[j] - battiti.Beta * ranked.Sum(s => mi(j, s));
			}
			Ranking = new FeatureRanking(data.FeaturesCount, Config<RankingFScoreConfig>().SelectionSize, criterion);
		}

		static double FScore(DataTableWithTargets data, int j)
		{
			double mean = Columns.Moments(Columns.Present(data, j)).mean, between = 0, within = 0;
			for (int c = 0; c < data.Classes.FeatureInfo.NrValues; c++) {
				var m = Columns.Moments(Columns.Present(data, j, c));
				if (m.n > 0)
					between += (m.mean - mean) * (m.mean - mean);
				if (m.n > 1)
					within += m.ss / (m.n - 1);
			}
			return between == 0 ? 0 : between / within;
		}

		static double MutualInformation(List<(float a, float b)> pairs)
		{
			double n = pairs.Count;
			return pairs.GroupBy(p => p).Sum(g => g.Count() / n
				* Math.Log(g.Count() * n / pairs.Count(p => p.a == g.Key.a) / pairs.Count(p => p.b == g.Key.b)));
		}
	}

	public class FeatureSelectorConfig : HostConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareInput("Feature Ranking", new Type[] { typeof(IFeatureRanking) }, false);
			confBuilder.DeclareOutput("Data Table", "DataTable", new Type[] { typeof(IDataTable) });
			confBuilder.DeclareOutput("Feature Selector", null, new Type[] { typeof(IDataSetTransformer) });
		}
	}

	/// <summary>
	/// Keeps the first SelectionSize features of the ranking (all of them when it is shorter), in
	/// ranking order; as the "Feature Selector" it does the same to another table.
	/// </summary>
	[Machine("Feature selector", typeof(FeatureSelectorConfig))]
	public class FeatureSelector : HostMachine, IDataSetTransformer
	{
		int[] ids;

		public IDataTable DataTable { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			IFeatureRanking ranking = Input<IFeatureRanking>("Feature Ranking");
			ids = Enumerable.Range(0, Math.Min(ranking.SelectionSize, ranking.RankingSize)).Select(ranking.FeatureId).ToArray();
			DataTable = (IDataTable)Transform(Input<IDataSet>("Dataset"));
		}

		public IDataSet Transform(IDataSet dataSet)
		{
			return Columns.Remake((DataTableWithTargets)dataSet, ids, (j, v) => v);
		}
	}
}
