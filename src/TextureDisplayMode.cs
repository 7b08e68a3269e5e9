namespace GTAStoriesTex
{
    /// <summary>
    /// How a texture is shown: colours with their alpha, colours alone, or the alpha as grey.
    /// </summary>
    public enum TextureDisplayMode
    {
        Mixed,
        Color,
        Alpha
    }
}
