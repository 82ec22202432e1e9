/*
 * Enumerates two analysis directions, acrossFeatures as 0 and acrossVectors as 1.
 */
namespace Brivodex
{
  public enum AnalyzeStyle
  {
    acrossFeatures = 0,
    acrossVectors = 1,
  }
}
