/*
 * Data record for one flower, serialized by XmlSerializer as attributes; the two-value constructor
 * sets myType to 1.
 */
using System.Xml.Serialization;

public class Flower
{
    [XmlAttribute("myX")]
    public float myX;

    [XmlAttribute("myY")]
    public float myY;

	[XmlAttribute("myType")]
	public int myType;
    public Flower()
    { }

    public Flower( float someX, float someY )
    {
        myX = someX;
        myY = someY;
		myType = 1;
    }
	public Flower( float someX, float someY, int someType  )
	{
		myX = someX;
		myY = someY;
		myType = someType;
	}
}
