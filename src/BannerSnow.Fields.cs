/*
 * Holds one snowflake's speed, set at construction and read-only afterwards.
 */
using UnityEngine;

public partial class BannerSnow
{
    private class SnowflakeParams
    {
        public Vector2 Speed { get; private set; }

        public SnowflakeParams(Vector2 speed)
        {
            Speed = speed;
        }
    }
}
