/*
 * Declares one parameterless test method that returns a bool result.
 */
namespace Foundry
{
	public interface ITest
	{
		bool test();
	}
}
