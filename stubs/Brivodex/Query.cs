// Stand-in for the host framework: the query over capsules, series and their transformers, and
// the commentators.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivodex.Query
{
	/// <summary>
	/// One record per capsule under Root made from one of the added configs: its results, its
	/// "Repetition" and "Fold", and its config under Series.FamilyConfig.
	/// </summary>
	public class Query
	{
		readonly List<ConfigBase> configs = new List<ConfigBase>();
		public Capsule Root;
		public string MainLabel;

		public void AddMachineConfig(params ConfigBase[] configBases)
		{
			configs.AddRange(configBases);
		}

		public Series Series {
			get {
				Series series = new Series(MainLabel);
				foreach (Capsule capsule in Root.Walk().Where(c => configs.Contains(c.Config))) {
					Dictionary<string, object> record = new Dictionary<string, object>(capsule.Machine.ResultsRepository.Values);
					foreach (string label in new[] { "Repetition", "Fold" })
						if (capsule.Label(label) != null)
							record[label] = capsule.Label(label);
					record[Series.FamilyConfig] = capsule.Config;
					series.Records.Add(record);
				}
				return series;
			}
		}
	}

	/// <summary>
	/// Records (label to value) or groups, each a Series; the main label picks the value that
	/// printing and arithmetic use.
	/// </summary>
	public class Series
	{
		public const string FamilyConfig = "Config";
		public readonly string MainLabel;
		internal readonly List<Dictionary<string, object>> Records = new List<Dictionary<string, object>>();
		internal List<Series> Groups;
		internal string GroupLabel;
		internal object GroupValue;

		internal Series(string mainLabel)
		{
			MainLabel = mainLabel;
		}

		internal IEnumerable<double> MainValues()
		{
			return Records.Select(r => Convert.ToDouble(r[MainLabel]));
		}

		static string Format(object value)
		{
			Array array = value as Array;
			return array == null ? Convert.ToString(value) : "[" + string.Join(" ", array.Cast<object>()) + "]";
		}

		public override string ToString()
		{
			if (Groups != null)
				return string.Join(" | ", Groups.Select(g => g.ToString()));
			return string.Join(" ", Records.Select(r => Format(r[MainLabel])));
		}

		public string ToStringAllSeries()
		{
			if (Groups != null)
				return string.Join("\n", Groups.Select(g => g.GroupLabel + " = " + Format(g.GroupValue) + ":\n" + g.ToStringAllSeries()));
			return string.Join("\n", Records.Select(r => string.Join("; ", r.Select(p => p.Key + ": " + Format(p.Value)))));
		}

		public Series GetSeries(string label)
		{
			Series series = new Series(label);
			series.Records.AddRange(Records);
			if (Groups != null)
				series.Groups = Groups.Select(g => g.Regroup(g.GetSeries(label))).ToList();
			return series;
		}

		Series Regroup(Series series)
		{
			series.GroupLabel = GroupLabel;
			series.GroupValue = GroupValue;
			return series;
		}

		/// <summary>
		/// A group per value of the label, in the order the values first come.
		/// </summary>
		public Series Group(string label)
		{
			Series grouped = new Series(MainLabel);
			grouped.Groups = new List<Series>();
			foreach (IGrouping<object, Dictionary<string, object>> g in Ungroup().Records.GroupBy(r => r[label])) {
				Series group = new Series(MainLabel) { GroupLabel = label, GroupValue = g.Key };
				group.Records.AddRange(g);
				grouped.Groups.Add(group);
			}
			return grouped;
		}

		/// <summary>
		/// The records of all groups, each keeping its group's label and value.
		/// </summary>
		public Series Ungroup()
		{
			if (Groups == null)
				return this;
			Series flat = new Series(Groups.Count > 0 ? Groups[0].MainLabel : MainLabel);
			foreach (Series group in Groups)
				foreach (Dictionary<string, object> record in group.Ungroup().Records) {
					Dictionary<string, object> copy = new Dictionary<string, object>(record);
					copy[group.GroupLabel] = group.GroupValue;
					flat.Records.Add(copy);
				}
			return flat;
		}

		/// <summary>
		/// The transformer applied to each group.
		/// </summary>
		public Series MAP(ISeriesTransformer transformer)
		{
			Series mapped = new Series(MainLabel);
			mapped.Groups = Groups.Select(g => g.Regroup(transformer.Transform(g))).ToList();
			return mapped;
		}

		public Series Transform(ISeriesTransformer transformer)
		{
			return transformer.Transform(this);
		}

		public Series this[int index] {
			get {
				if (Groups != null)
					return Groups[index];
				Series one = new Series(MainLabel);
				one.Records.Add(Records[index]);
				return one;
			}
		}

		/// <summary>
		/// The records of the series with each main value replaced by op of it and the other's.
		/// </summary>
		static Series Apply(Series series, Func<double, int, double> op)
		{
			Series result = new Series(series.MainLabel);
			double[] values = series.MainValues().ToArray();
			for (int i = 0; i < values.Length; i++) {
				Dictionary<string, object> record = new Dictionary<string, object>(series.Records[i]);
				record[series.MainLabel] = op(values[i], i);
				result.Records.Add(record);
			}
			return result;
		}

		static Series Apply(Series a, Series b, Func<double, double, double> op)
		{
			double[] other = b.MainValues().ToArray();
			return Apply(a, (v, i) => op(v, other[i]));
		}

		public static Series operator +(Series a, Series b) { return Apply(a, b, (x, y) => x + y); }
		public static Series operator -(Series a, Series b) { return Apply(a, b, (x, y) => x - y); }
		public static Series operator *(Series a, Series b) { return Apply(a, b, (x, y) => x * y); }
		public static Series operator +(Series a, double b) { return Apply(a, (x, i) => x + b); }
		public static Series operator -(Series a, double b) { return Apply(a, (x, i) => x - b); }
		public static Series operator *(Series a, double b) { return Apply(a, (x, i) => x * b); }
		public static Series operator +(double a, Series b) { return Apply(b, (x, i) => a + x); }
		public static Series operator -(double a, Series b) { return Apply(b, (x, i) => a - x); }
		public static Series operator *(double a, Series b) { return Apply(b, (x, i) => a * x); }
	}

	public interface ISeriesTransformer
	{
		Series Transform(Series series);

		Series Transform(Series first, Series second)
		{
			throw new ArgumentException(GetType().Name + " takes one series");
		}
	}

	public class Ungroup : ISeriesTransformer
	{
		public Series Transform(Series series)
		{
			return series.Ungroup();
		}
	}

	/// <summary>
	/// A record whose main value is an array becomes one record per element.
	/// </summary>
	public class Unpack : ISeriesTransformer
	{
		public Series Transform(Series series)
		{
			Series unpacked = new Series(series.MainLabel);
			foreach (Dictionary<string, object> record in series.Ungroup().Records) {
				Array array = record[series.MainLabel] as Array;
				if (array == null)
					unpacked.Records.Add(record);
				else
					foreach (object element in array)
						unpacked.Records.Add(new Dictionary<string, object>(record) { [series.MainLabel] = element });
			}
			return unpacked;
		}
	}

	public class BasicStatistics : ISeriesTransformer
	{
		public Series Transform(Series series)
		{
			double[] v = series.Ungroup().MainValues().ToArray();
			double mean = v.Length == 0 ? double.NaN : v.Average();
			double sd = v.Length < 2 ? 0 : Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / (v.Length - 1));
			Series stats = new Series("Mean");
			stats.Records.Add(new Dictionary<string, object> { { "Mean", mean }, { "Standard deviation", sd },
				{ "Minimum", v.Length == 0 ? double.NaN : v.Min() }, { "Maximum", v.Length == 0 ? double.NaN : v.Max() }, { "Count", v.Length } });
			return stats;
		}
	}

	/// <summary>
	/// Pairs the main values (1 right, 0 wrong) of two series and counts the four outcomes; the
	/// chi-square carries the continuity correction, its p-value one degree of freedom.
	/// </summary>
	public class McNemar : ISeriesTransformer
	{
		public Series Transform(Series series)
		{
			return Transform(series[0], series[1]);
		}

		public Series Transform(Series first, Series second)
		{
			double[] a = first.Ungroup().MainValues().ToArray(), b = second.Ungroup().MainValues().ToArray();
			int[,] n = new int[2, 2];
			for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
				n[a[i] != 0 ? 1 : 0, b[i] != 0 ? 1 : 0]++;
			int discordant = n[1, 0] + n[0, 1];
			double chi = discordant == 0 ? 0 : Math.Pow(Math.Abs(n[1, 0] - n[0, 1]) - 1, 2) / discordant;
			Series result = new Series("p-value");
			result.Records.Add(new Dictionary<string, object> { { "Both right", n[1, 1] }, { "First right only", n[1, 0] },
				{ "Second right only", n[0, 1] }, { "Both wrong", n[0, 0] }, { "Chi-square", chi }, { "p-value", Erfc(Math.Sqrt(chi / 2)) } });
			return result;
		}

		/// <summary>
		/// Complementary error function, x >= 0 (Numerical Recipes' Chebyshev fit, error below 1.2e-7).
		/// </summary>
		static double Erfc(double x)
		{
			double t = 1 / (1 + x / 2);
			return t * Math.Exp(-x * x - 1.26551223 + t * (1.00002368 + t * (0.37409196 + t * (0.09678418 + t * (-0.18628806
				+ t * (0.27886807 + t * (-1.13520398 + t * (1.48851587 + t * (-0.82215223 + t * 0.17087277)))))))));
		}
	}

	/// <summary>
	/// Adds labels to a machine's results after it has run.
	/// </summary>
	public interface ICommentator
	{
		void Comment(Capsule capsule);
	}

	/// <summary>
	/// "Correctness": per instance of a classification test, 1 when classified right, else 0.
	/// </summary>
	public class CorrectnessCommentator : ICommentator
	{
		public void Comment(Capsule capsule)
		{
			DataTableWithTargets labels = (DataTableWithTargets)capsule.Machine.GetOutput("Class labels");
			capsule.Machine.ResultsRepository["Correctness"] = Enumerable.Range(0, labels.InstanceCount)
				.Select(i => labels.Values[i, 0] == labels.Class(i) ? 1 : 0).ToArray();
		}
	}

	/// <summary>
	/// "Sensitivity" and "Specificity" of a classification test, the first class counted positive.
	/// </summary>
	public class ConfusionMatrixCommentator : ICommentator
	{
		public void Comment(Capsule capsule)
		{
			float[,] m = ((DataTableWithTargets)capsule.Machine.GetOutput("Confusion matrix")).Values;
			double tp = m[0, 0], all = 0, positives = 0, predictedPositive = 0;
			for (int i = 0; i < m.GetLength(0); i++)
				for (int j = 0; j < m.GetLength(1); j++) {
					all += m[i, j];
					positives += i == 0 ? m[i, j] : 0;
					predictedPositive += j == 0 ? m[i, j] : 0;
				}
			capsule.Machine.ResultsRepository["Sensitivity"] = tp / positives;
			capsule.Machine.ResultsRepository["Specificity"] = (all - positives - predictedPositive + tp) / (all - positives);
		}
	}

	/// <summary>
	/// Applies the commentators to the capsules under Root made from the given configs.
	/// </summary>
	public class ApplyCommentator
	{
		public readonly List<ICommentator> Commentators = new List<ICommentator>();
		public readonly List<ConfigBase> MachineConfigs = new List<ConfigBase>();
		public Capsule Root;

		public void Run()
		{
			foreach (Capsule capsule in Root.Walk().Where(c => MachineConfigs.Contains(c.Config)))
				foreach (ICommentator commentator in Commentators)
					commentator.Comment(capsule);
		}
	}
}
