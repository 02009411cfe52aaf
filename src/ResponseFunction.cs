/// <summary>
/// Called when the response to an RPC request arrives
/// </summary>
public delegate void ResponseFunction(EDF.EDFNode response, string s, object userdata);
