// Stand-in for the host framework: decision trees and the "Validated SSV decision tree", which
// here neither validates nor prunes: it grows a plain SSV tree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brivodex.Classifiers.DT
{
	public interface ITree
	{
		Node Root { get; }
	}

	/// <summary>
	/// A leaf names its class; an inner node sends an instance Left when its Test holds.
	/// </summary>
	public class Node
	{
		public string Test;
		public Node Left;
		public Node Right;
		public int Class;
		public string ClassName;
	}

	public static class Tools
	{
		public static void PrintTree(Node node, string indent)
		{
			if (node.Left == null) {
				Console.WriteLine("{0}class {1}", indent, node.ClassName);
				return;
			}
			Console.WriteLine("{0}if {1}", indent, node.Test);
			PrintTree(node.Left, indent + "  ");
			Console.WriteLine("{0}else", indent);
			PrintTree(node.Right, indent + "  ");
		}
	}

	public class SSVTreeConfig : ClassifierConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			base.Configure(confBuilder);
			confBuilder.DeclareOutput("Tree", null, new Type[] { typeof(ITree) });
		}
	}

	/// <summary>
	/// Each node takes the split that separates the most pairs of instances of different classes:
	/// an ordered feature at a midpoint between its sorted distinct present values (left: value &lt;=
	/// threshold), a nominal one by one value against the rest. Missing values go right. A node is
	/// a leaf of its majority class (ties to the lower code) once no split separates a pair.
	/// </summary>
	[Machine("Validated SSV decision tree", typeof(SSVTreeConfig))]
	public class SSVTree : HostMachine, IClassifier, ITree
	{
		readonly Dictionary<Node, Func<float[], bool[], bool>> tests = new Dictionary<Node, Func<float[], bool[], bool>>();
		DataTableWithTargets data;
		float[][] x;
		bool[][] missing;

		public Node Root { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			data = Input<DataTableWithTargets>("Dataset");
			x = Enumerable.Range(0, data.InstanceCount).Select(data.Row).ToArray();
			missing = Enumerable.Range(0, data.InstanceCount).Select(data.MissingRow).ToArray();
			Root = Grow(Enumerable.Range(0, data.InstanceCount).ToList());
		}

		int[] Counts(IEnumerable<int> rows)
		{
			int[] counts = new int[data.Classes.FeatureInfo.NrValues];
			foreach (int i in rows)
				counts[data.Class(i)]++;
			return counts;
		}

		Node Grow(List<int> rows)
		{
			int[] counts = Counts(rows);
			int majority = Array.IndexOf(counts, counts.Max());
			Node node = new Node { Class = majority, ClassName = data.Classes.FeatureInfo.Value(majority) };
			long best = 0;
			foreach (var split in Splits(rows)) {
				int[] left = Counts(rows.Where(i => split.test(x[i], missing[i])));
				long separated = left.Select((l, c) => (long)l * (rows.Count - left.Sum() - counts[c] + l)).Sum();
				if (separated > best) {
					best = separated;
					node.Test = split.text;
					tests[node] = split.test;
				}
			}
			if (best == 0)
				return node;
			ILookup<bool, int> parts = rows.ToLookup(i => tests[node](x[i], missing[i]));
			node.Left = Grow(parts[true].ToList());
			node.Right = Grow(parts[false].ToList());
			return node;
		}

		IEnumerable<(string text, Func<float[], bool[], bool> test)> Splits(List<int> rows)
		{
			for (int j = 0; j < data.FeaturesCount; j++) {
				int k = j;
				Feature f = data.Features[k];
				if (f.Ordered) {
					float[] v = rows.Where(i => !missing[i][k]).Select(i => x[i][k]).Distinct().OrderBy(a => a).ToArray();
					for (int a = 1; a < v.Length; a++) {
						float threshold = (v[a - 1] + v[a]) / 2;
						yield return (string.Format(CultureInfo.InvariantCulture, "{0} <= {1}", f.Name, threshold),
							(u, m) => !m[k] && u[k] <= threshold);
					}
				} else
					for (int a = 0; a < f.NrValues; a++) {
						int code = a;
						yield return (f.Name + " = " + f.Value(code), (u, m) => !m[k] && u[k] == code);
					}
			}
		}

		public int Classify(float[] vector, bool[] missing)
		{
			Node node = Root;
			while (node.Left != null)
				node = tests[node](vector, missing) ? node.Left : node.Right;
			return node.Class;
		}
	}
}
