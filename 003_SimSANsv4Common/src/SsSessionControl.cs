/*
 * Queues command packets and sends them over a socket in batches, one session message at a time.
 * m_startNewCmnd adds a packet unless a matching one is already queued, and when no session is
 * active it sends every pending packet in a new session. Completions arrive through
 * m_compOstdCmnd. m_detectCmndTimeout and m_detectSessTimeout count down once per call and retire
 * whatever has expired, and the latter then starts the next session. No method here takes the
 * mutex itself.
 */
using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Reflection;


namespace SimSANs_v4_Common
{
	public class SsSessionControl
	{
		/// <summary>
		/// A named Mutex, so anything using the same name shares it; WaitOne blocks, and
		/// ReleaseMutex must come from the thread that owns it.
		/// </summary>
		private Mutex m_cmndQueueAccessLock = new Mutex( false, "Command Queue Access Lock" );
		private int m_nextCmndId;
		private int m_nextSessId;
		
	    private ArrayList m_cmndQueue = new ArrayList();
        private ArrayList m_mytestqueue = new ArrayList();

        private void m_mytestfunc(SsPacket cmnd)
        {
           
        }
		private SsSession m_activeSession;
		/// <summary>
		/// Pending counts commands queued since the last session was built; outstanding counts sent
		/// commands still awaiting completion, and its decrements never go below zero.
		/// </summary>
		private int m_pendQueueCnt;
		private int m_ostdQueueCnt;

		public bool m_acquireCmndQueueAccessLock()
		{
			bool bAcqLock = false;

			try {
				m_cmndQueueAccessLock.WaitOne();
				bAcqLock = true;
			}
			catch(Exception e)
			{
				throw new Exception( "(SsSessionControl."+e.TargetSite.Name+") >> "+e.Message );
			}
			return bAcqLock;
		}

		public void m_releaseCmndQueueAccessLock(bool holdLock)
		{
			if( holdLock )
			{
				m_cmndQueueAccessLock.ReleaseMutex();
			}
		}

		public void m_setActiveSession(SsSession currSess)
		{
			m_activeSession = currSess;
		}

		/// <summary>
		/// Clears only when the id matches, so a late reset for an earlier session leaves a newer
		/// one active.
		/// </summary>
		public void m_resetActiveSession(uint sessId)
		{
			if(m_activeSession != null && m_activeSession.m_sessId == sessId)
			{
				m_activeSession = null;
			}
		}

		public SsSession m_getActiveSession()
		{
			return m_activeSession;
		}

		public void m_cleanupCmndQueue()
		{
			m_cmndQueue.Clear();
		}

		/// <summary>
		/// Each call is one tick. A sent command with timeout 3 goes to 2, 1 and 0 over three calls
		/// and is removed on the fourth, and i steps back so the next entry is not skipped. Expired
		/// commands whose source is 1 get status 1 and reason 2 and are added to engCtrlRespQueue.
		/// </summary>
		public void m_detectCmndTimeout(ref string logMsg, ArrayList engCtrlRespQueue)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "("+currMethod.Name+") >> ";
			try
			{
				for(int i=0; i < m_cmndQueue.Count; i++)
				{
					SsPacket currCmnd = (SsPacket)m_cmndQueue[i];
					if(currCmnd.m_cmndQueueState == 2)
					{
						currCmnd.m_prevQueueState = currCmnd.m_cmndQueueState;
						if( currCmnd.m_timeout > 0 )
						{ 
							currCmnd.m_timeout--; 
						}
						else if (currCmnd.m_timeout <= 0 )
						{
							logMsg += "Timeout detected for command "+currCmnd.m_cmndId+"\n";
							currCmnd.m_cmndQueueState = 0;
							m_cmndQueue.Remove(currCmnd);
							i--;

							if(m_ostdQueueCnt > 0)
								m_ostdQueueCnt--;

							if(currCmnd.m_cmndSrc == 1 && engCtrlRespQueue != null)
							{
								currCmnd.m_status = 1;
								currCmnd.m_reason = 2;
								engCtrlRespQueue.Add(currCmnd);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader +e.Message );
			}
		}
		
		public void m_detectSessTimeout(Socket socketSession, ref string logMsg)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "("+currMethod.Name+") >> ";
			try
			{
				// A new session starts at 10, so the eleventh call logs the timeout and dumps the
				// buffer, clears the session and sends any pending commands.
				if(m_activeSession != null && m_activeSession.m_signature != 0x15580A40 )
				{ 
					if(m_activeSession.m_timeout > 0)
					{
						m_activeSession.m_timeout--;
					}
					else
					{
						logMsg += "Timeout detected for session "+m_activeSession.m_sessId+"\n";
						string xmitBuffAllStr = "";
						SsConst.ssDumpBuffer( m_activeSession.m_xmitBuffAll, 0, 
											  (uint)m_activeSession.m_xmitBuffLenAll, ref xmitBuffAllStr );
						logMsg += "\n"+xmitBuffAllStr+"\n";
						m_resetActiveSession(m_activeSession.m_sessId);
						m_startNextSession( socketSession );
					}
				}
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader +e.Message );
			}
		}
		
		/// <summary>
		/// Completes at most one command: the first sent entry with the same id and source whose
		/// flags include 1. If none matches and the incoming flags include 2, the miss is only
		/// logged.
		/// </summary>
		public void m_compOstdCmnd(SsPacket cmnd, ref string logMsg)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "("+currMethod.Name+") >> ";
			try
			{
				bool matchFound	= false;

				for(int i=0; i < m_cmndQueue.Count; i++)
				{
					SsPacket currCmnd = (SsPacket)m_cmndQueue[i];
					if( (currCmnd.m_cmndQueueState == 2)
					 && (currCmnd.m_cmndId == cmnd.m_cmndId)
					 && (currCmnd.m_cmndSrc == cmnd.m_cmndSrc) 
					 && ((currCmnd.m_flags & 1) > 0) ) 
					{
						logMsg += "Completed command "+currCmnd.m_cmndId+"\n";
                        currCmnd.m_cmndQueueState = 0;
						m_cmndQueue.Remove(currCmnd);
						i--;

						if(m_ostdQueueCnt > 0)
							m_ostdQueueCnt--;

						matchFound = true;
						break;
					}
				}
				if( matchFound == false && ((cmnd.m_flags & 2) > 0) )
				{
					logMsg += "Unable to complete command "+cmnd.m_cmndId+", cmnd "+cmnd.m_cmndCode+"\n";
				}
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
		}
		
		public void m_startNextSession(Socket socketSession)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "("+currMethod.Name+") >> ";
			try
			{
				m_startNewCmnd(null, socketSession);
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
		}

		public void m_startNewCmnd(SsPacket newCmnd, Socket socketSession)
		{
			MethodBase currMethod = MethodBase.GetCurrentMethod();
			string dbgMsgHeader = "("+currMethod.Name+") >> ";
			try
			{
				if(newCmnd != null)
				{
					// Find out if command is already in the queue
    				bool duplicateCmndExists = false;
                    // Matching ignores the command id, so a packet with a new id but the same
                    // code, flags, connection and clients is dropped without being counted.
                    foreach (SsPacket cmnd in m_cmndQueue)
                    {
                        if (cmnd.m_cmndCode == newCmnd.m_cmndCode 
                            && cmnd.m_connType == newCmnd.m_connType
                            && cmnd.m_flags == newCmnd.m_flags
                            && cmnd.m_conClientId == newCmnd.m_conClientId
                            && cmnd.m_engClientId == newCmnd.m_engClientId)
                        {
                            duplicateCmndExists = true;
                            break;
                        }
                    }

                    // Add it to the queue if it is not
                    if( duplicateCmndExists == false)
					{
						newCmnd.m_prevQueueState = newCmnd.m_cmndQueueState;
						newCmnd.m_cmndQueueState = 1;
						m_cmndQueue.Add(newCmnd);
						m_pendQueueCnt++;
					}
				}

				// Commands queued while a session is active stay in state 1 until a later call
				// finds no active session.
				if(m_activeSession == null && m_pendQueueCnt > 0)
				{
					int sessOffsetFromBegOfPkt = 40;
					uint nextSessId = m_getNextSessId();
					SsSession newSession = new SsSession(nextSessId, 10 );
					for(int i=0; i < m_cmndQueue.Count; i++)
					{
						SsPacket currCmnd = (SsPacket)m_cmndQueue[i];
						if(currCmnd.m_cmndQueueState == 1)
						{
							currCmnd.m_prevQueueState = currCmnd.m_cmndQueueState;
							// Flag 2 gives state 0 and flag 4 alone keeps state 2, but either flag
							// removes the command right after its bytes are appended, so only the
							// others count as outstanding.
							if((currCmnd.m_flags &  2) > 0)
							{
								currCmnd.m_cmndQueueState = 0;
							}
							else
							{
								currCmnd.m_cmndQueueState = 2;
							}
							
							newSession.m_addNewCmndBuff(currCmnd, ref sessOffsetFromBegOfPkt);

							if(((currCmnd.m_flags &  2) > 0) 
							 ||((currCmnd.m_flags &  4) > 0))
                            {
								m_cmndQueue.Remove(currCmnd);
								i--;
							}
							else
							{
								m_ostdQueueCnt++;
							}
						}
					}
					m_pendQueueCnt = 0;

					// The session becomes active before the socket check, so if that check throws
					// it stays active until it is reset or times out.
					newSession.m_setDataIntoBuff();
					m_activeSession = newSession;
					if (socketSession == null || !socketSession.Connected)
					{
						throw new Exception("socket is not ready");
					}
					socketSession.Send(m_activeSession.m_xmitBuffAll, m_activeSession.m_xmitBuffLenAll, SocketFlags.None);				
				}
			}
			catch(Exception e)
			{
				throw new Exception( dbgMsgHeader + e.Message );
			}
		}
		
		/// <summary>
		/// Interlocked increments keep ids unique across threads; the first id returned is 1.
		/// </summary>
		public uint m_getNextCmndId()
		{
			uint cmndId = (uint)Interlocked.Increment( ref m_nextCmndId );
            return cmndId;
		}
		
		public uint m_getNextSessId()
		{
			uint sessId = (uint)Interlocked.Increment( ref m_nextSessId );
			return sessId;
		}

		public ArrayList m_getCmndQueue()
		{
			return m_cmndQueue;
		}

		public int m_getOstdQueueCnt()
		{
			return m_ostdQueueCnt;
		}

		public void m_setOstdQueueCnt(int ostdCnt)
		{
			m_ostdQueueCnt = ostdCnt;
		}
	}
}
