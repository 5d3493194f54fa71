/*
 * Static helpers that return fixed literal strings for a unique ID and a password; every call
 * returns the same value.
 */
using UnityEngine;


public class server_simulation_scritp
{
    //生成UniqueID
    public static string UniqueID()
    {
        string strA = "xxxxxxxxxxx";

        return strA;
    }
    public static string CreatePassword()
    {
        string str_A = "xxxxxxx-xxxx";

        return str_A;
    }
}
