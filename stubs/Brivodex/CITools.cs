// Stand-in for the host framework: cross-validation through the "Repeater".
using System;

namespace Brivodex
{
	public class CITools
	{
		/// <summary>
		/// A repeater whose board is bound to the capsule's output; subconfiguration 1 is left for
		/// the caller.
		/// </summary>
		public static ConfigBase Repeater_CVConfig(Project project, Capsule capsule, string output)
		{
			ConfigBase repeater = project.GetConfiguration("Repeater");
			ConfigBase board = project.GetConfiguration("TrainTest Distribution Board");
			board.Inputs.BindCapsule("Dataset", capsule, output);
			repeater.Subconfigurations[0].Outputs.Bind("Distribution Board", 0, "Distribution Board");
			repeater.Subconfigurations[0].Subconfigurations.Add(0, board);
			((RepeaterConfig)repeater.Configuration).SynchronizeIO(repeater);
			return repeater;
		}

		/// <summary>
		/// Runs the cross-validation and prints the statistics of its accuracies.
		/// </summary>
		public static void CVTest(ConfigBase config, Project project, Capsule capsule, string output, int folds, int repetitions, int coexisting)
		{
			Query.Series accuracy = new CV(config, project, capsule, output, folds, repetitions, coexisting).Run();
			Console.WriteLine("Accuracy of {0} in {1} x {2} CV:\n{3}", config, repetitions, folds,
				accuracy.Transform(new Query.BasicStatistics()).ToStringAllSeries());
		}

		/// <summary>
		/// Cross-validation of a classifier config, or of a box with a "Classifier" output and,
		/// where it declares one, a "Transformer" output applied to each test part.
		/// </summary>
		public class CV
		{
			readonly Project project;
			readonly ConfigBase repeater;
			readonly ConfigBase test;
			public Capsule Capsule;

			public CV(ConfigBase config, Project project, Capsule capsule, string output, int folds, int repetitions, int coexisting)
			{
				this.project = project;
				repeater = Repeater_CVConfig(project, capsule, output);
				RepeaterConfig rc = (RepeaterConfig)repeater.Configuration;
				rc.Count = repetitions;
				rc.CoexistingMachines = coexisting;
				((TTDistributionBoardConfig)repeater.Subconfigurations[0].Subconfigurations[0].Configuration).Folds = folds;

				config.Inputs.BindParentInput("Dataset", "Training dataset");
				test = project.GetConfiguration("Classification test");
				test.Inputs.BindSiblingConfig("Classifier", 0, "Classifier");
				test.Inputs.BindParentInput("Dataset", "Test dataset");
				ConfigBase fold = repeater.Subconfigurations[1];
				fold.Subconfigurations.Add(0, config);
				if (config.Outputs.Bindings.ContainsKey("Transformer")) {
					ConfigBase transformation = project.GetConfiguration("External transformation");
					transformation.Inputs.BindParentInput("Dataset", "Test dataset");
					transformation.Inputs.BindSiblingConfig("Data transformer", 0, "Transformer");
					fold.Subconfigurations.Add(1, transformation);
					test.Inputs.BindSiblingConfig("Dataset", 1, "Transformed data");
				}
				fold.Subconfigurations.Add(2, test);
			}

			/// <summary>
			/// The accuracies of every fold of every repetition.
			/// </summary>
			public Query.Series Run()
			{
				Capsule = project.Create(repeater);
				Query.Query query = new Query.Query();
				query.Root = Capsule;
				query.AddMachineConfig(test);
				query.MainLabel = "Accuracy";
				return query.Series;
			}

			public ConfigBase ConfigBaseOfClassificationTest()
			{
				return test;
			}
		}
	}
}
