namespace sydaro.CollisionGroup
{
  /// <summary>
  /// Bit flags that combine by OR. Track shares TrackWall's bit.
  /// </summary>
  public enum collisionGroup
  {
    CollisionGroup_TrackCollidable = 1,
    CollisionGroup_Car = 2,
    CollisionGroup_Traffic = 4,
    CollisionGroup_TrackGround = 8,
    CollisionGroup_TrackWall = 16,
    CollisionGroup_Track = CollisionGroup_TrackWall,
    CollisionGroup_Roadblock = 32
  };
}
