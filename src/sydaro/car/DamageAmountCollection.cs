/*
 * Maps a collision strength to a damage amount through three rising thresholds. The result is a
 * step function, with no blending between steps.
 */
namespace sydaro.car
{

public class DamageAmountCollection
{
    public float m_MinCollisionStrength;
    public float m_MinDamage;
    public float m_MidCollisionStrength;
    public float m_MidDamage;
    public float m_MaxCollisionStrength;
    public float m_MaxDamage;

    public DamageAmountCollection()
    {
        m_MinCollisionStrength = 0.0f;
        m_MinDamage = 0.0f;
        m_MidCollisionStrength = 0.0f;
        m_MidDamage = 0.0f;
        m_MaxCollisionStrength = 0.0f;
        m_MaxDamage = 0.0f;
    }

    public DamageAmountCollection(float minCollisionStrength, float minDamage, float midCollisionStrength, float midDamage, float maxCollisionStrength, float maxDamage)
    {
        m_MinCollisionStrength = minCollisionStrength;
        m_MinDamage = minDamage;
        m_MidCollisionStrength = midCollisionStrength;
        m_MidDamage = midDamage;
        m_MaxCollisionStrength = maxCollisionStrength;
        m_MaxDamage = maxDamage;
    }

    public float GetMinCollisionStrength()
    {
        return m_MinCollisionStrength;
    }

    public float GetMidCollisionStrength()
    {
        return m_MidCollisionStrength;
    }

    public float GetMaxCollisionStrength()
    {
        return m_MaxCollisionStrength;
    }

    public float GetDamage(float collisionStrength)
    {
        // With thresholds 10, 20 and 30 and damages 1, 2 and 3, a strength of 5 gives 0, 15 gives
        // 1, 25 gives 2, and 30 or more gives 3. The first check that passes wins, so the
        // thresholds are expected to rise. With the default all-zero values, any strength of 0 or
        // more returns the max damage, which is 0.
        if (collisionStrength < m_MinCollisionStrength) return 0.0f;
        else if (collisionStrength < m_MidCollisionStrength) return m_MinDamage;
        else if (collisionStrength < m_MaxCollisionStrength) return m_MidDamage;
        else return m_MaxDamage;
    }
}

}
