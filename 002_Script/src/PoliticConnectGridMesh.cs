/*
 * Builds and updates the tiled mesh that draws road chips through this object's MeshFilter. setup
 * or resize replaces the mesh with a fresh TiledMesh filled with chip 0. put, put2 and putColor
 * then edit tiles, while apply, putColor and allClear write the TiledMesh into the mesh. The
 * renderer is enabled once both setTexture and setTexture2 have run, in either order.
 */
using UnityEngine;

// MeshRendererコンポーネントとMeshFilterコンポーネントが必要
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PoliticConnectGridMesh : MonoBehaviour
{
    private TiledMesh tiledMesh_;
    private MeshFilter meshFilder_;
    /// <summary>
    /// Each flag is set by its texture setter and never cleared, so later texture swaps leave the
    /// renderer enabled.
    /// </summary>
    private bool isTex0_ = false;
    private bool isTex1_ = false;

    /// <summary>
    /// A new empty mesh replaces the old one on every call, so earlier tiles are lost.
    /// </summary>
    public void setup(int width, int height, float sideLength, TiledVertexElement element) {
        meshFilder_ = GetComponent<MeshFilter>();
        meshFilder_.sharedMesh = new Mesh();

    //  マテリアル設定
        renderer.material.shader = Shader.Find("Transparent/GridMesh2");
        renderer.material.color = Color.white;

    //  シャドウをセットしない
        renderer.castShadows = false;
        renderer.receiveShadows = false;

    //  設定
        tiledMesh_ = new TiledMesh();
        tiledMesh_.Vertex = element.Vertex;
        tiledMesh_.Faces = element.Faces;
        tiledMesh_.Colors = element.Colors;
        tiledMesh_.Texcoord = element.Texcoord;
        tiledMesh_.Texcoord2 = element.Texcoord2;

        // After the TiledMesh is sized, every tile is filled with chip 0 and the result is written
        // to the mesh once.
        tiledMesh_.setup(width, height, sideLength, 8, 8, 38, 512, new Color(0,0,0,1));
        // Both atlas sizes default to 512 by 512 until setTexture or setTexture2 supplies the real
        // texture dimensions.
        tiledMesh_.setUVSize(512,512);
        tiledMesh_.setUV2Size(512,512);
        tiledMesh_.fill(0,0,width,height,0);
        tiledMesh_.applyColorTex2(meshFilder_);
    }

    /// <summary>
    /// Runs the same steps as setup, rebuilding from scratch at the new size.
    /// </summary>
    public void resize(int width, int height, float sideLength, TiledVertexElement element) {
        meshFilder_ = GetComponent<MeshFilter>();
        meshFilder_.sharedMesh = new Mesh();

    //  マテリアル設定
        renderer.material.shader = Shader.Find("Transparent/GridMesh2");
        renderer.material.color = Color.white;

    //  シャドウをセットしない
        renderer.castShadows = false;
        renderer.receiveShadows = false;

    //  設定
        tiledMesh_ = new TiledMesh();
        tiledMesh_.Vertex = element.Vertex;
        tiledMesh_.Faces = element.Faces;
        tiledMesh_.Colors = element.Colors;
        tiledMesh_.Texcoord = element.Texcoord;
        tiledMesh_.Texcoord2 = element.Texcoord2;

        tiledMesh_.setup(width, height, sideLength, 8, 8, 38, 512, new Color(0,0,0,1));
        tiledMesh_.setUVSize(512,512);
        tiledMesh_.setUV2Size(512,512);
        tiledMesh_.fill(0,0,width,height,0);
        tiledMesh_.applyColorTex2(meshFilder_);
    }

//  テクスチャ切り替え
    public void setTexture(Texture texture) {
        var renderer = GetComponent<MeshRenderer>();

        renderer.material.mainTexture = texture;
        // Point filtering is set on the texture object itself, so it holds wherever that texture
        // is used.
        renderer.material.mainTexture.filterMode = FilterMode.Point;

    //  切り替え
        if(null != tiledMesh_) {
            // If a texture is set before setup, setup later resets the UV size to 512 by 512.
            tiledMesh_.setUVSize(renderer.material.mainTexture.width, renderer.material.mainTexture.height);
        }

        isTex0_ = true;
        if(isTex0_ && isTex1_) {
            renderer.enabled = true;
        }
    }
//  テクスチャ切り替え
    public void setTexture2(Texture texture) {
        var renderer = GetComponent<MeshRenderer>();

        // The second texture goes to the material property _MainTex2, and its size drives the
        // second UV set.
        renderer.material.SetTexture("_MainTex2", texture);
        texture.filterMode = FilterMode.Point;
    //  切り替え
        if(null != tiledMesh_) {
            tiledMesh_.setUV2Size(texture.width, texture.height);
        }

        isTex1_ = true;
        if(isTex0_ && isTex1_) {
            renderer.enabled = true;
        }
    }

    public void put2(int x, int y, int chipId) {
        // Passes true as an extra argument to TiledMesh.put. Unlike apply, put and put2 do not
        // check tiledMesh_ for null, so setup or resize must run first.
        tiledMesh_.put(x,y, chipId, true);
    }

    public void apply() {
        if(null == tiledMesh_) {
            return;
        }

        tiledMesh_.applyColorTex2(meshFilder_);
    }

    public void put(int x, int y, int chipId) {
        tiledMesh_.put(x,y, chipId);
    }

    public void putColor(int x, int y, Color color) {
        // Every call writes the whole mesh again, so colouring many tiles costs one write per
        // tile.
        tiledMesh_.setColor(x,y, color);
        tiledMesh_.applyColorTex2(meshFilder_);
    }

    public void allClear() {
        if(null == tiledMesh_) {
            return;
        }

        // Resets every tile to chip 0 and black, then writes the mesh; before setup it does
        // nothing.
        tiledMesh_.fill(0,0, tiledMesh_.Width, tiledMesh_.Height, 0, Color.black);
        tiledMesh_.applyColorTex2(meshFilder_);
    }
}
