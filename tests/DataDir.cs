using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Brivodex;
using Machines;
using Xunit;

// The jobs change the working directory and the console, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A copy of data/ as the working directory, a new Project with TutorialPrg loaded, and what the
	/// jobs print.
	/// </summary>
	public sealed class DataDir : IDisposable
	{
		readonly string oldDir = Directory.GetCurrentDirectory();
		readonly TextWriter oldOut = Console.Out;
		readonly StringWriter output = new StringWriter();
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "brivodex-" + Guid.NewGuid());
		public readonly Project Project = new Project(new LocalTaskMgr());

		public DataDir()
		{
			string data = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(data, "data", "iris.dat")))
				data = Path.GetDirectoryName(data);
			Directory.CreateDirectory(Dir);
			foreach (string file in Directory.GetFiles(Path.Combine(data, "data")))
				File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
			Directory.SetCurrentDirectory(Dir);
			Console.SetOut(output);
			Project.LoadAssembly("TutorialPrg");
		}

		public string Output {
			get { return output.ToString(); }
		}

		/// <summary>
		/// Blanks every fifth feature cell of the file (at most one a row in a table of four features).
		/// </summary>
		public void MakeGaps(string file)
		{
			string[] lines = File.ReadAllLines(file);
			int p = lines[0].Split(' ').Length - 1;
			for (int i = 2; i < lines.Length; i++)
				lines[i] = string.Join(" ", lines[i].Split(' ').Select((v, j) => j < p && ((i - 2) * p + j) % 5 == 0 ? "?" : v));
			File.WriteAllLines(file, lines);
		}

		/// <summary>
		/// The loaded file bound to a new machine; gives the loaded table and the machine's capsule.
		/// </summary>
		public Capsule Run(string machine, string file, out IDataTable loaded, Action<ConfigBase> setup = null)
		{
			ConfigBase data = Project.GetConfiguration("GM data loader");
			((DataLoaderConfig)data.Configuration).InputFileName = file;
			Capsule dataCapsule = Project.Create(data);
			loaded = (IDataTable)dataCapsule.Machine.GetOutput("Dataset");
			ConfigBase config = Project.GetConfiguration(machine);
			setup?.Invoke(config);
			config.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			return Project.Create(config);
		}

		/// <summary>
		/// The table's cells as [instance, feature] values and missing flags.
		/// </summary>
		public static float[,] Cells(IDataTable table, out bool[,] missing)
		{
			float[,] values = new float[table.InstanceCount, table.FeaturesCount];
			missing = new bool[table.InstanceCount, table.FeaturesCount];
			IVectorEnumerator e = (IVectorEnumerator)table.InstanceEnumerator();
			for (int i = 0; i < table.InstanceCount; i++) {
				e.GoToInstance(i);
				for (int j = 0; j < table.FeaturesCount; j++) {
					values[i, j] = e.Vector[j];
					missing[i, j] = e.Missing[j];
				}
			}
			return values;
		}

		public static double Number(string text)
		{
			return double.Parse(text, CultureInfo.InvariantCulture);
		}

		public void Dispose()
		{
			Console.SetOut(oldOut);
			Directory.SetCurrentDirectory(oldDir);
			Directory.Delete(Dir, true);
		}
	}
}
