/// <summary>
/// Value struct of four strings; its constructor takes id before script, unlike field order.
/// </summary>
public struct IndexData
{
    public string name;
    public string type;
    public string script;
    public string id;

    public IndexData(string a_name, string a_type, string a_id, string a_script)
    {
        name = a_name;
        type = a_type;
        script = a_script;
        id = a_id;
    }
}
