/*
 * Exposes a container's graphic objects and a readable, writable focused object.
 */
namespace DORLAVIO.Diagrams
{
	public interface IGraphicObjectContainer
	{
		GraphicObjectCollection GraphicObjects {get;}
		GraphicObject FocusedObject {get; set;}
	}
}
