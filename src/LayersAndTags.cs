/// <summary>
/// Layer numbers, layer masks and tags used by the scripts. Masks are plain ints, so they combine
/// with | and convert to LayerMask.
/// </summary>
public static class LayersAndTags
{
	// Layers
	private const int Default_Layer = 0;
	public const int Water_Layer = 4;
	public const int Player_Layer = 8;
	private const int Enemy_Layer = 9;
	private const int Terrain_Layer = 10;
	private const int GraphicsCollider_Layer = 11;
	private const int PhysicsAndGraphicsCollider_Layer = 12;
	public const int DenseFoliage_Layer = 13;
	public const int EventLayer_Layer = 14;

	// Masks
	public const int Default_Mask = 1 << Default_Layer;
	public const int Water_Mask = 1 << Water_Layer;
	public const int Player_Mask = 1 << Player_Layer;
	public const int Enemy_Mask = 1 << Enemy_Layer;
	public const int Terrain_Mask = 1 << Terrain_Layer;
	public const int GraphicsCollider_Mask = 1 << GraphicsCollider_Layer;
	public const int PhysicsAndGraphicsCollider_Mask = 1 << PhysicsAndGraphicsCollider_Layer;

	// Ground a body can stand on; characters, water and triggers are left out.
	public const int AllWalkableLayers_Mask = Default_Mask | Terrain_Mask | PhysicsAndGraphicsCollider_Mask;
	// Ground that footsteps can sound on, including colliders kept only for graphics.
	public const int AllSteppable_Mask = AllWalkableLayers_Mask | GraphicsCollider_Mask;
	// Solid geometry that stops a body; characters and triggers are left out.
	public const int AllStoppingLayers_Mask = Default_Mask | Terrain_Mask | PhysicsAndGraphicsCollider_Mask;
	// Geometry that blocks sight and light.
	public const int AllSeeableLayers_Mask = Default_Mask | Terrain_Mask | GraphicsCollider_Mask | PhysicsAndGraphicsCollider_Mask;

	// Tags
	public const string Player_Tag = "Player";
	public const string Terrain_Tag = "Terrain";
	public const string GoblinHidingPlace_Tag = "GoblinHidingPlace";
}
