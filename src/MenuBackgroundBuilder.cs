/*
 * Builds a parallax background of stacked skyscraper pieces and wrapping clouds under _bgParent,
 * then moves that parent as the scene scrolls. build must run before updatePosition, because
 * building may double _scrollFactor for short scenes. updatePosition scales only the y scroll by
 * _scrollFactor, so the background moves more slowly than the floors.
 */
using UnityEngine;

public class MenuBackgroundBuilder : MonoBehaviour
{
    public Transform _scraperPiece;
    public Transform _bgParent;
    public Vector2[] _scraperPositions;
    public float _scrollFactor = 0.15f;
    public EasySprite _cloudPrefab;

    public void build(int floors, float floorHeight)
    {
        buildScrapers(floors, floorHeight);
        buildClouds();
    }
    
    private void buildScrapers(int floors, float floorHeight)
    {
        float sceneHeight = floorHeight * floors;
        float bgHeight = sceneHeight * _scrollFactor;
        
        float scraperHeight = 3.8f; // fixed height of one scraper segment.
        // For example, 10 floors of height 5 give a scene of 50 and a background of 7.5 at factor
        // 0.15, so ceil(7.5 / 3.8) = 2 segments.
        int maxSegments = Mathf.CeilToInt(bgHeight / scraperHeight);
        // If bg is shorter than screen, then we need to fill that as well.
        maxSegments = Mathf.Max(maxSegments, (int)(floorHeight / scraperHeight) );
        
        for (int n = 0; n < maxSegments; n++) {
            // offsetIndex flips before each piece, so tilted and untilted pieces alternate within
            // a row, and the pattern swaps from one row to the next.
            int offsetIndex = n%2;
            foreach (Vector2 pos in _scraperPositions) {
                offsetIndex = (offsetIndex +1)%2;
                float xoffset = pos.x + Random.Range(0f, 0.1f);
                Vector3 position = new Vector3( xoffset, pos.y + scraperHeight*n);
                
                Transform scraper = Instantiate(_scraperPiece) as Transform;
                scraper.parent = _bgParent;
                scraper.localPosition = position;
                // Pieces with offsetIndex 0 get Random.Range(0, 0) = 0; the others tilt by up to 4
                // degrees clockwise.
                scraper.rotation = Quaternion.Euler(0, 0, Random.Range(0, 4.0f * -offsetIndex) );
            }
        }
        
        // Adjust scrollfactor when few floors.
        if (floors <= 2) {
            // This runs after the pieces are placed, so it changes only the scroll speed, not how
            // many segments were built.
            _scrollFactor *= 2.0f;
        }
    }
    
    private void buildClouds()
    {
        int numClouds = 5;
        float cloudDepth = 2f;
        
        // Calc size of page.
        float leftPos = Camera.main.ScreenToWorldPoint(new Vector3(0,0,0)).x;
        float rightPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0,0)).x;
        float pageWidth = rightPos-leftPos;
        // The wrap area is 2 units wider than the screen, and its left edge is 1 unit past the
        // screen edge, so clouds wrap while out of view.
        Vector2 cloudArea = new Vector2(pageWidth + 2, 12);
        
        for (int n = 0; n < numClouds; n++) {
            EasySprite cloudSprite = (Instantiate(_cloudPrefab) as EasySprite);
            Transform cloud = cloudSprite.transform;
            
            cloud.parent = _bgParent;
            
            WrapScrollMovement wrapScroll = cloud.GetComponent<WrapScrollMovement>();
            wrapScroll._wrapSize = cloudArea;
            wrapScroll._minBounds.x = leftPos- 1f;
            
            wrapScroll._speed *= Random.Range(0.8f, 1.2f);
            
            // Make half of them smaller to create depth illusion.
            if (n%2 == 1) {
                cloud.localScale = Vector3.one * 0.7f;
                cloudSprite._drawLayer = 0;
                wrapScroll._speed *= 0.5f;
            }
            
            Vector3 cloudPos = Vector3.zero;
            // Clouds are stacked 2 units apart with up to 1 unit of jitter; cloud 3 lands between
            // minBounds.y + 8 and minBounds.y + 9.
            cloudPos.y = wrapScroll._minBounds.y + 2f + cloudDepth * n + Random.value;
            cloudPos.x = leftPos + cloudArea.x * Random.value;
            cloud.localPosition = cloudPos;
        }
    }

    public void updatePosition(Vector3 scrollPosition)
    {
        // With factor 0.15, a scroll y of 20 puts the background at y 3. x and z pass through
        // unchanged.
        scrollPosition.y *= _scrollFactor;
        _bgParent.position = scrollPosition;
    }
}
