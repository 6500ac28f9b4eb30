/*
 * Migration outcome of one item, with values fixed at 0, 1 and 2.
 */
namespace DalvaLin.Common
{
	public enum ItemStatus
	{
		New = 0,
		Success = 1,
		Failed = 2
	}
}
