/*
 * Compares WeaponEquipPoint values directly and hashes each one by its underlying integer, for
 * hashed collections keyed by the enum.
 */
using System.Collections.Generic;

public class WeaponEquipPointComparer : IEqualityComparer<WeaponEquipPoint>
{
    public bool Equals(WeaponEquipPoint x, WeaponEquipPoint y)
    {
        return x == y;
    }

    public int GetHashCode(WeaponEquipPoint obj)
    {
        return (int)obj;
    }
}
