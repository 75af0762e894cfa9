/*
 * Keeps one shared constant string naming a resource set.
 */
namespace BackOfficeFrontOfficeCompositeReportlets
{
	public struct Const
	{
		public const string			ResourceName									= "BackOfficeFrontOfficeCompositeReportlets.Resources";		
	}
}
