// What the pooled tile views show: catalogue pictures, saved works and photos.
public interface IViewableImage
{
    string Id { get; }
}
