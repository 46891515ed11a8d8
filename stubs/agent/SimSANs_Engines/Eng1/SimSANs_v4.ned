// Sample engine network for the agent's jobs: the agent reads and rewrites only the block between the two marker lines
        //DO NOT DELETE THIS LINE: Matrix Switch Port Connectivity Start
        m[1536].mlink <--> m[0].mlink;        //sw[0][0][0] <--> host[0][0][0]
        m[1537].mlink <--> m[1].mlink;        //sw[0][0][1] <--> host[0][0][1]
        m[1538].mlink <--> m[1024].mlink;        //sw[0][0][2] <--> dev[0][0][0]
        m[1539].mlink <--> m[1025].mlink;        //sw[0][0][3] <--> dev[0][0][1]
        //DO NOT DELETE THIS LINE: Matrix Switch Port Connectivity End
