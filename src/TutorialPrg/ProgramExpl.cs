/*
 * Entry point. It creates a Project with a LocalTaskMgr, loads TutorialPrg, runs
 * TutorialExpl.MDBasic1Test, closes the project and prints user-processor and wall-clock times in
 * seconds. An exception prints its message and closes any created project.
 */
using System;

using Brivodex;
using Machines;

namespace TutorialPrg
{
	class ProgramExpl
	{
		static void Main(string[] args)
		{
			// Declared before the try so the catch block can still close it, and it stays null if
			// the constructor throws.
			Project project = null;
			try {
				project = new Project (new LocalTaskMgr ());
				project.LoadAssembly ("TutorialPrg");
				
				TimeSpan procTimeS  = System.Diagnostics.Process.GetCurrentProcess ().UserProcessorTime;
				DateTime realTimeS = System.DateTime.Now;
				
				TutorialExpl.MDBasic1Test (project);
				Console.WriteLine ();
				project.Close ();
				
				TimeSpan procTimeE  = System.Diagnostics.Process.GetCurrentProcess ().UserProcessorTime;
				DateTime realTimeE = System.DateTime.Now;
				// Ticks are 100 ns units; dividing by TicksPerMillisecond gives whole milliseconds
				// and then by 1000.0 gives seconds, so 25,000,000 ticks prints 2.5.
				Console.WriteLine ("  Time consumed (proc/real): {0} s / {1} s",
			                   (procTimeE.Ticks - procTimeS.Ticks) / TimeSpan.TicksPerMillisecond / 1000.0, realTimeE.Subtract (realTimeS).Ticks / TimeSpan.TicksPerMillisecond /1000.0);
			} catch (Exception e) {
				Console.WriteLine ("Exception: " + e.Message);
				if (project != null)
					project.Close ();
			}
			
			
		}
	}
}
