using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class reponsible for initializing and managing input handling.
/// <para> Can only pass/cancel input to descendant classes of IInputListener. </para>
/// <para> Work based on the IInputListener.ProcessInput() method </para>
/// </summary>
[AddComponentMenu ("Scripts/Input/InputScheduler")]
public class InputScheduler : MonoBehaviour 
{
	/// <summary>
	/// Priority level for input. Lower values indicate higher priority. <br />
	/// Classes below others will only handle input if higher level classes do so.
	/// </summary>
	public enum InputPriority
	{
		/// <summary>
		/// Lower values run earlier in Update.
		/// </summary>
		GUIManagerPriority 			= 0,
		CameraPriority 				= 1,
		InteractionManagerPriority 	= 2,
		GridPriority				= 3
	}
	
	//-------------------------------------------
	// Private Members
	//-------------------------------------------
	private List<IInputListener> 	m_Listeners 	= new List<IInputListener>();
	
	/// <summary>
	/// Initializer function
	/// </summary> 
	void Start () 
	{
	
	}
	
	/// <summary>
	/// Update function. 
	/// <para> Calls each registered IInputListener ProcessInput() by order of priority, 
	/// 		   and stops once the return value is false. </para> 
	/// </summary> 
	void Update() 
	{
		// A listener returning false blocks every lower-priority listener for this frame.
		foreach (IInputListener inputListener in m_Listeners)
		{
			bool doPass = inputListener.ProcessInput();
			if (doPass == false)
				break;
		}
	}
	
	/// <summary> Add an IInputListener, ordered by priority </summary>
	public void RegisterListener(IInputListener listener)
	{
		int index = 0;
		foreach (IInputListener l in m_Listeners)
		{
			// Strict comparison puts a new listener after existing ones of equal priority. For
			// example, priorities [0,2,2] plus a 2 insert it at index 3.
			if (listener.GetPriority() < l.GetPriority())
				break;
			++index;
		}
	    	
		m_Listeners.Insert(index, listener);
	}
}
