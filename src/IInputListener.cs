/// <summary>
/// A receiver of input, called by the InputScheduler in the order of its priority.
/// </summary>
public interface IInputListener
{
	/// <summary>Priority (an InputScheduler.InputPriority value): lower values are called first</summary>
	int GetPriority();

	/// <summary>Registers the listener at the InputScheduler</summary>
	void Register();

	/// <summary>Handles the input; returns false when it consumed it, so that the listeners below are skipped</summary>
	bool ProcessInput();
}
