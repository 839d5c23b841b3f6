using UnityEngine;

/// <summary>
/// Each frame, places a marker on the block being aimed at. In play mode the ray starts at the
/// crosshair; in edit mode it starts at the mouse and reaches five times as far. A hit is snapped
/// to integer block coordinates, and the marker goes back to the origin when no chunk-tagged
/// collider is hit.
/// </summary>
public class AimCursor : MonoBehaviour
{
  AddDelCubes adc;
  public Transform aim_object;
  Vector3 aim_pos;
  public Vector3 adjust;
  // Start is called before the first frame update
  void Start()
  {
    adc = FindObjectOfType<AddDelCubes>();
    aim_pos = new Vector3(0, 0, 0);
  }

  // Update is called once per frame
  void Update()
  {
    if (!MyBuilder.instance.edit_mode)
    {
      RaycastHit hit;
      Ray ray = Camera.main.ScreenPointToRay(adc.img_crosshair.position);

      aim_object.position = Vector3.zero;

      if (Physics.Raycast(ray, out hit, adc.ray_length))
      {
        if (hit.collider.gameObject.GetComponent<StandaloneObject>() != null)
        {
        }

        if (hit.collider.gameObject.tag == "Chunk" || hit.collider.gameObject.tag == "ChunkTransparent")
        {
          // Stepping half a normal back from the hit point moves it inside the struck block, so
          // flooring picks that block and not its empty neighbour: a hit at (2.0, 3.4, 5.7) with
          // normal (1, 0, 0) gives (1.5, 3.4, 5.7), which is block (1, 3, 5).
          Vector3 p = hit.point - hit.normal / 2;

          int x_block = Mathf.FloorToInt(p.x);
          int y_block = Mathf.FloorToInt(p.y);
          int z_block = Mathf.FloorToInt(p.z);

          aim_pos.Set(x_block, y_block, z_block);
          aim_pos += adjust;
          aim_object.position = aim_pos;

        }
      }
    }
    else
    {
      RaycastHit hit;
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

      aim_object.position = Vector3.zero;

      if (Physics.Raycast(ray, out hit, adc.ray_length * 5))
      {
        if (hit.collider.gameObject.GetComponent<StandaloneObject>() != null)
        {
        }

        if (hit.collider.gameObject.tag == "Chunk" || hit.collider.gameObject.tag == "ChunkTransparent")
        {
          Vector3 p = hit.point - hit.normal / 2;

          int x_block = Mathf.FloorToInt(p.x);
          int y_block = Mathf.FloorToInt(p.y);
          int z_block = Mathf.FloorToInt(p.z);

          aim_pos.Set(x_block, y_block, z_block);
          aim_pos += adjust;
          aim_object.position = aim_pos;

        }
      }

    }

  }
}
