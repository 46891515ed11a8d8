/*
 * Records target ports on a client node, keyed by WWPN (World Wide Port Name), and finds where a
 * WWPN lives in the adapter and port tree of a node. The add path checks the client's existing
 * targets for the WWPN first. It then builds a port entry and resolves the adapter and port
 * indexes through the local lookup. Both lookups compare WWPNs as 64-bit integers and treat a
 * match on a port's NPIV entry as a match on that physical port.
 */
using System;
using System.Windows.Forms;

using SimSANs_v4_Common;


namespace SimSANs_v4_MgmtAgent
{
    /// <summary>
    /// This is the class which represents the client tree node.
    /// </summary>
    public partial class SsClientNode : SsTreeNode
    {
        /// <summary>
        /// Appends one target port for wwn to client. It returns early, adding nothing, when a port
        /// with the same WWPN is already present, so calling it twice with the same wwn leaves one
        /// entry.
        /// </summary>
        private void __addTgtPortToTgtClient( byte[] wwn, SsOneNodeClient client, SsOneNode devEntity )
        {
        	// Existing and new WWPNs are compared through their string form, so equality depends
        	// only on what ssWwnToString produces for each.
        	string newpid = SsConst.ssWwnToString( wwn );
        	
        	//***********************************************
        	// AVOID ADDING DUPLICATE PORTS TO A CLIENT
        	//***********************************************
        	for( int i = 0; i < client.m_tgt.Count; i++ )
        	{
        		SsOneNodeClientPort tport = ( SsOneNodeClientPort )client.m_tgt[i];
        		
        		string oldpid = SsConst.ssWwnToString( tport.m_wwpn );
        		
        		if( oldpid == newpid )
        			return;
        	}
        	
        	//***********************************************
        	// MAKE NEW TARGET PORT INFO
        	//***********************************************
        	SsOneNodeClientPort newport = new SsOneNodeClientPort();
        	
        	// Only the WWPN and location fields are filled; the port id is set to zero.
        	newport.m_portId = 0;
        	// Array.Copy throws unless wwn and the pre-allocated m_wwpn both hold at least 8
        	// bytes.
        	Array.Copy( wwn, newport.m_wwpn, 8 );      
        	
        	int adaptIdx = -1;
        	int portIdx = -1;
        	this.__getLocalTgtPortLocByWwpn( wwn, ref adaptIdx, ref portIdx, devEntity );
        	
        	// The owning node index is stored so the entry can be traced back to devEntity.
        	newport.m_reserved = devEntity.m_nodeIdx;
        	
        	// A lookup miss leaves -1, which is stored as 0xFFFFFFFF because the field is
        	// unsigned; the same applies to the port index below.
        	if( adaptIdx != -1 )
        	{
        		newport.m_reserved_1 = (uint)adaptIdx;
        	}
        	else
        	{
        		newport.m_reserved_1 = 0xFFFFFFFF;
        	}
        	if( portIdx != -1 )
        	{
        		newport.m_reserved_2 = (uint)portIdx;
        	}
        	else
        	{
        		newport.m_reserved_2 = 0xFFFFFFFF;
        	}
        	
        	//*************************************************
        	// ADD NEW TARGET PORT INFO TO CLIENT PORT
        	//*************************************************
            client.m_tgt.Add( newport );
            // The count field is refreshed after each add so it stays equal to the list length.
            client.m_tgtCnt = ( uint )client.m_tgt.Count;
        }        
        /// <summary>
        /// Searches every server node for a port whose WWPN, or one of whose NPIV WWPNs, equals
        /// wwpn, and reports the node, adapter and port indexes of the first match in list order.
        /// </summary>
        private void __getInitPortLocByWwpn( byte[] wwpn
        		                           , ref int hostIdx
        		                           , ref int adaptIdx
        		                           , ref int portIdx
        		                           , SsAllSanNodes nodeData )
        {
        	ulong searchWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( wwpn );
        	
        	// All outputs are reset first, so a caller sees -1 in each when nothing matches.
        	hostIdx = -1;
        	adaptIdx = -1;
        	portIdx = -1;
        	
        	for( int node = 0; node < nodeData.m_nodes.Count; node++ )
        	{
        		SsOneNode tempNode =  ( SsOneNode )nodeData.m_nodes[node];
        		
        		// Non-server nodes are skipped entirely, so a WWPN held only by another node type
        		// yields -1.
        		if( tempNode.m_nodeType == ( uint )SsEnums.sanNodeType.Server )
        		{
        			for( int adapt = 0; adapt < tempNode.m_adapters.Count; adapt++ )
        			{
        				SsOneNodeAdapt tempAdapt = ( SsOneNodeAdapt )tempNode.m_adapters[adapt];
        				
        				for( int port = 0; port < tempAdapt.m_ports.Count; port++ )
        				{
        					SsOneNodeAdaptPort tempPort = ( SsOneNodeAdaptPort )tempAdapt.m_ports[port];
        					
        					//***********************************
        					// SAME WWPN
        					//***********************************
        					ulong uintWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( tempPort.m_wwpn );
        					
        					if( uintWwpn == searchWwpn )
        					{
        						hostIdx = node;
        						adaptIdx = adapt;
        						portIdx = port;
        						
        						return;
        					}
        					
        					//***********************************
        					// SAME WWPN OF NPIV
        					//***********************************
        					for( int npiv = 0; npiv < tempPort.m_npiv.Count; npiv++ )
			        		{
			        			// An NPIV hit reports the indexes of the physical port that
			        			// carries it; the NPIV position itself is not returned.
			        			SsOneNodeAdaptPortNpiv tempNpiv = ( SsOneNodeAdaptPortNpiv )tempPort.m_npiv[npiv];
			        			ulong npivUintWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( tempNpiv.m_wwpn );
			        			
			        			if( npivUintWwpn == searchWwpn )
        						{
			        				hostIdx = node;
			        				adaptIdx = adapt;
			        				portIdx = port;
			        				
        							return;
			        			}
			        		}
        				}
        			}
        		}
        	}
        }
        /// <summary>
        /// Same search as the server-wide lookup, but limited to the adapters of devEntity, and it
        /// reports only the adapter and port indexes.
        /// </summary>
        private void __getLocalTgtPortLocByWwpn( byte[] wwpn
        									   , ref int adaptIdx
        									   , ref int portIdx
        									   , SsOneNode devEntity )
        {
        	ulong searchWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( wwpn );
        	
        	adaptIdx = -1;
        	portIdx = -1;
        	
        	for( int adapt = 0; adapt < devEntity.m_adapters.Count; adapt++ )
        	{
        		SsOneNodeAdapt tempAdapt = ( SsOneNodeAdapt )devEntity.m_adapters[adapt];
        		
        		for( int port = 0; port < tempAdapt.m_ports.Count; port++ )
        		{
        		    SsOneNodeAdaptPort tempPort = ( SsOneNodeAdaptPort )tempAdapt.m_ports[port];
					
					//***********************************
					// SAME WWPN
					//***********************************
					ulong uintWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( tempPort.m_wwpn );
					
					if( uintWwpn == searchWwpn )
					{
						adaptIdx = adapt;
						portIdx = port;
						
						return;
					}
					
					//***********************************
					// SAME WWPN OF NPIV
					//***********************************
					for( int npiv = 0; npiv < tempPort.m_npiv.Count; npiv++ )
	        		{
	        			SsOneNodeAdaptPortNpiv tempNpiv = ( SsOneNodeAdaptPortNpiv )tempPort.m_npiv[npiv];
	        			ulong npivUintWwpn = SimSANs_v4_Common.SsConst.ssWwnToUint64( tempNpiv.m_wwpn );
	        			
	        			// The physical port is checked before its NPIV entries, so if both carry
	        			// the WWPN the result is the same indexes either way.
	        			if( npivUintWwpn == searchWwpn )
						{
			        		adaptIdx = adapt;
			        		portIdx = port;
			        				
							return;
		        		}
	        		}
        		}
        	}
        }
    }
}
