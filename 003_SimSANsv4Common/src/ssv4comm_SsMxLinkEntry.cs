using System.Xml.Serialization;
using System.Collections;

namespace SimSANs_v4_Common
{
    /// <summary>
    /// One link joins two ports, described by the fields ending in _a for one end and _b for the
    /// other.
    /// </summary>
    public class SsMxLinkEntry
    {
        /// <summary>
        /// A value of -1 marks an id or index not yet set, while the device type starts at 0.
        /// </summary>
        public int m_mxId_a = -1;
        public int m_entityIdx_a = -1;
        public int m_moduleIdx_a = -1;
        public int m_portIdx_a = -1;
        public int m_mxDevType_a;
        
        public int m_mxId_b = -1;
        public int m_entityIdx_b = -1;
        public int m_moduleIdx_b = -1;
        public int m_portIdx_b = -1;
        public int m_mxDevType_b;
    } // class SsMxLinkEntry

    public class SsMxLinkTable
    {   
        /// <summary>
        /// This count is kept apart from m_mxEntries.Count and nothing here keeps the two in step.
        /// </summary>
        public int m_numEntries;
        // store mxs details, use M as a table index in a DOE
        public ArrayList m_mxEntries = new ArrayList();
        public SsMxLinkTable()
        {
            m_mxEntries.Clear();
        }
    } // class SsMxLinkTable

    /// <summary>
    /// One device identity, holding the same fields as one end of a link.
    /// </summary>
    public class SsMxIdEntry
    {
        public int m_mxId = -1;
        public int m_entityIdx = -1;
        public int m_moduleIdx = -1;
        public int m_portIdx = -1;
        public int m_mxDevType;
    } // class SsMxIdEntry

    public class SsMxIdTable
    {   
        public int m_numEntries;
        // store mxs details, use M as a table index in a DOE
        public ArrayList m_mxEntries = new ArrayList();
        public SsMxIdTable()
        {
            m_mxEntries.Clear();
        }
    } // class SsMxIdTable
} // namespace SimSANs_v4_Common
