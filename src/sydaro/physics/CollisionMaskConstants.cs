namespace sydaro.physics
{
    public class CollisionMaskConstants
    {
        // the collision groups that the contact code tells apart (1: track collidables)
        public enum CollisionLayer
        {
            CollisionLayer_NoCollision = 0,
            CollisionLayer_Car = 1,
            /// <summary>
            /// Non-zero values are single bits, so layers can be OR-ed into one mask.
            /// </summary>
            CollisionLayer_Debris = 64
        }
    }
}
