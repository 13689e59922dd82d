// Stand-in for the Unity engine's coroutine types: Coroutine (a running routine that can be waited on),
// YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal object m_Wait;
		internal int m_ReadyFrame;
		internal float m_ResumeTime;
		internal Coroutine m_WaitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner; m_Routine = routine;
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner?.m_Coroutines.Remove(this);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
	}
}
