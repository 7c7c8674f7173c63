namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Containing the attributes to be set for the layer or object by the parent model.
    /// </summary>
    public interface INlcsAttributes
    {
        /// <summary>
        /// Each colour applies to one kind of display of the same object.
        /// </summary>
        IEntityColor Color { get; set; }
        IEntityColor Color_Hatch { get; set; }
        IEntityColor Color_Intersection { get; set; }
        IEntityColor Color_Hidden { get; set; }
        IEntityColor Color_Tesselation { get; set; }
        string LineType { get; set; }
        double LineWeight { get; set; }
    }
}
