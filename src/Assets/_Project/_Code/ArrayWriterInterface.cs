/*
 * Lets a value write itself into a given XML element.
 */
using System.Xml.Linq;

public interface ArrayWriterInterface
{
	void write(XElement target);
}
