/*
 * Defines a single-method contract that evaluates an expression string into an untyped object
 * result.
 */
namespace DalvaLin.Interpreters
{
	public interface IInterpreter
	{
		object Evaluate(string expression);
	}
}
