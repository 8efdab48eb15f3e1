/*
 * Pairs a name with one value that is a number, bool or string; each constructor fills its own
 * field and sets the others to fixed values, while the number form leaves flag at false.
 */
using System;

[Serializable]
public class PropertyEvent 
{
    public string name;
    public float arg;
    public bool flag;
    public string str;
    //Parameter - number
    public PropertyEvent(string mName, float mArg)
    {
        name = mName;
        arg = mArg;
        str = string.Empty;
    }
    //Parameter - bool
    public PropertyEvent(string mName, bool mArg)
    {
        name = mName;
        flag = mArg;
        arg = -999999;
        str = string.Empty;
    }
    //Parameter - string
    public PropertyEvent(string mName, string mArg)
    {
        name = mName;
        flag = false;
        arg = -999999;
        str = mArg;
    }
}
