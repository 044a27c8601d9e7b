/*
 * Supplies one XmlDocument, parsed on first use from inline markup listing named sprite
 * rectangles, per-sprite animations with frames, and a tile map whose children are keyed by edge
 * combinations. Nothing is parsed until the xmlDocument getter first runs, and from then on the
 * same cached instance goes to every caller.
 */
using System.Xml;

public class GeneratedBackgroundSpriteXml
{
    /// <summary>
    /// Cache for the parsed document; it is null until the first getter call, and this class never
    /// resets it.
    /// </summary>
    private static XmlDocument _xmlDocument;
    /// <summary>
    /// Every call returns the same object, so nodes one caller adds or removes are seen by all
    /// later callers.
    /// </summary>
    public static XmlDocument xmlDocument {
        get {
            // This null check makes parsing happen once; later reads skip straight to the return.
            if (_xmlDocument == null) {
                _xmlDocument = new XmlDocument();
                // Sprite elements carry left, bottom, width and height, and an optional Animation
                // child adds loop and fps plus an ordered list of Frame offsets. The TileMap
                // carries char, tileWidth and tileHeight, with one child per edge pattern and a
                // Custom entry keyed by its own char.
                _xmlDocument.LoadXml(
@"<Sprites>
  <Sprite name='bird' left='1' bottom='160' width='49' height='33'>
    <Animation name='flying' loop='-1' fps='15'>
      <Frame left='1' bottom='160' />
      <Frame left='50' bottom='160' />
      <Frame left='101' bottom='160' />
    </Animation>
    <Animation name='idle' loop='0' fps='15'>
      <Frame left='1' bottom='160' />
    </Animation>
  </Sprite>
  <Sprite name='treasure' left='388' bottom='120' width='47' height='48' />
  <Sprite name='treasureDestroyedParticle' left='221' bottom='135' width='61' height='61' />
  <Sprite name='squareBlock' left='24' bottom='505' width='91' height='91' />
  <Sprite name='longBlock' left='133' bottom='500' width='174' height='37' />
  <Sprite name='failMarker' left='641' bottom='645' width='63' height='65' />
  <Sprite name='pauseSymbol' left='700' bottom='189' width='18' height='18' />
  <Sprite name='fireParticle' left='700' bottom='189' width='18' height='18' />
  <Sprite name='transition' left='746' bottom='973' width='8' height='8' />
  <Sprite name='key' left='361' bottom='433' width='40' height='30' />
  <Sprite name='cage' left='367' bottom='480' width='35' height='35' />
  <Sprite name='freeDamsel' left='161' bottom='47' width='45' height='48' />
  <Sprite name='titleText' left='56' bottom='363' width='373' height='124' />
  <Sprite name='dustParticle' left='291' bottom='115' width='40' height='43' />
  <Sprite name='smokeParticle' left='340' bottom='114' width='38' height='42' />
  <Sprite name='hit' left='144' bottom='138' width='70' height='70' />
  <Sprite name='solidEverdear' left='0' bottom='900' width='64' height='64' />
  <Sprite name='solidRetro' left='64' bottom='900' width='64' height='64' />
  <Sprite name='solidSewer' left='128' bottom='900' width='64' height='64' />
  <Sprite name='attributeEverdear' left='192' bottom='900' width='64' height='64' />
  <Sprite name='attributeRetro' left='256' bottom='900' width='64' height='64' />
  <Sprite name='attributeSewer' left='320' bottom='900' width='64' height='64' />
  <Sprite name='wallpaperEverdear' left='384' bottom='900' width='64' height='64' />
  <Sprite name='wallpaperRetro' left='448' bottom='900' width='64' height='64' />
  <Sprite name='wallpaperSewer' left='512' bottom='900' width='64' height='64' />
  <Sprite name='wallpaperBack' left='576' bottom='900' width='64' height='64' />
  <Sprite name='solidWhite' left='640' bottom='900' width='8' height='8' />
  <TileMap name='bricks' char='1' tileWidth='40' tileHeight='40'>
    <NoEdge left='2' bottom='820' />
    <UpRightDownLeftEdge left='45' bottom='820' />
    <UpEdge left='174' bottom='820' />
    <UpRightEdge left='346' bottom='820' />
    <UpLeftEdge left='475' bottom='820' />
    <UpDownEdge left='131' bottom='820' />
    <UpRightLeftEdge left='647' bottom='820' />
    <UpRightDownEdge left='518' bottom='820' />
    <UpDownLeftEdge left='604' bottom='820' />
    <RightEdge left='217' bottom='820' />
    <RightDownEdge left='389' bottom='820' />
    <RightDownLeftEdge left='561' bottom='820' />
    <RightLeftEdge left='88' bottom='820' />
    <DownEdge left='260  ' bottom='820' />
    <DownLeftEdge left='432' bottom='820' />
    <LeftEdge left='303' bottom='820 ' />
    <Custom char='C' left='' bottom='' />
  </TileMap>
</Sprites>");
            }
            // Every call reaches this line; after the first call it only returns the cached
            // document.
            return _xmlDocument;
        }
    }
}
