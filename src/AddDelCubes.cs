/*
 * Turns what the screen crosshair (or, in edit mode, the mouse) points at into player actions:
 * pushing bodies, talking, entering and leaving vehicles, and placing, deleting and rotating
 * blocks or spawning objects. Talk, AddForce, GetInCar and the ray-driven add, delete and rotate
 * methods each cast their own ray from Camera.main, while Update only toggles the matching buttons
 * every frame. Block edits map a world point to a chunk origin plus a local cell, write into that
 * Chunk and rebuild its mesh. DoChange then logs the edit in changes, replacing any earlier entry
 * for the same cell and chunk.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AddDelCubes : MonoBehaviour
{

    public RectTransform img_crosshair; // Здесь хранится объект игровой сцены - прицел

    /// <summary>
    /// Maximum reach of every crosshair raycast; in edit mode the add, delete and rotate rays reach
    /// five times this.
    /// </summary>
    public float ray_length;

    public float add_distance; // Добавлять возможно не всегда, этим регулируем дистанцию

    /// <summary>
    /// Magnitude of the push AddForce applies along the camera's forward direction at the hit
    /// point.
    /// </summary>
    public float force;

    /// <summary>
    /// UI buttons that Update shows or hides each frame from what the ray hits and from in_car.
    /// </summary>
    public GameObject btn_push;
    public GameObject btn_talk;
    public GameObject btn_get_in_car;
    public GameObject btn_get_out_car;

    /// <summary>
    /// True between GetInCar and GetOutCar; it hides the get-in button and shows the get-out one.
    /// </summary>
    public bool in_car = false;
    /// <summary>
    /// Vehicle entered by GetInCar; GetOutCar reads it to restore the car's Wander and
    /// CharacterController, so it must be set whenever in_car is true.
    /// </summary>
    private Vehicle current_car;

    /// <summary>
    /// Block id placed by both AddCube overloads; it is cast to byte when written, so ids above 255
    /// wrap, and BoxOfCubes overwrites it.
    /// </summary>
    public int current_block = 1;

    /// <summary>
    /// Edit log keyed by chunk origin and local cell, kept to one entry per key by DoChange.
    /// </summary>
    public List<Change> changes;

    /// <summary>
    /// Set in Awake, so the last AddDelCubes to wake is the one other code reaches.
    /// </summary>
    public static AddDelCubes instance;

    private void Awake()
    {
        // Each Awake starts an empty change log.
        changes = new List<Change>();
        instance = this;
    }

    private void Update()
    {
        // A ray miss leaves all three flags false, which hides push, talk and get-in.
        bool show_btn_push = false;
        bool show_btn_talk = false;
        bool show_get_in_car = false;

        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length))
        {
            // Both components must be on the hit collider's own GameObject; components on a parent
            // do not count.
            if (hit.collider.gameObject.GetComponent<StandaloneObject>() != null && hit.collider.gameObject.GetComponent<Rigidbody>() != null)
            {
                show_btn_push = true;
            }
            if (hit.collider.gameObject.GetComponent<Talk>() != null)
            {
                show_btn_talk = true;
            }

            if (hit.collider.gameObject.GetComponent<Vehicle>() != null)
            {
                show_get_in_car = true;
            }
        }

        // Talk wins: an object that is both pushable and talkable shows only the talk button.
        if (show_btn_push && !show_btn_talk)
        {
            btn_push.SetActive(true);
        }
        else
        {
            btn_push.SetActive(false);
        }

        if (show_btn_talk)
        {
            btn_talk.SetActive(true);
        }
        else
        {
            btn_talk.SetActive(false);
        }

        // Get-in is hidden while riding; get-out below follows in_car alone and ignores the ray.
        if (show_get_in_car && !in_car)
        {
            btn_get_in_car.SetActive(true);
        }
        else
        {
            btn_get_in_car.SetActive(false);
        }

        if(in_car)
        {
            btn_get_out_car.SetActive(true);
        } else
        {
            btn_get_out_car.SetActive(false);
        }
    }

    public void Talk()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length))
        {
            if (hit.collider.gameObject.GetComponent<Talk>() != null)
            {
                // Does nothing on a miss or when the hit object has no Talk component.
                GameCore.instance.ShowMessage(hit.collider.gameObject.GetComponent<Talk>().SayRandom());
            }
        }
    }

    /// <summary>
    /// Mounts the vehicle under the crosshair: marks its Wander as mounted, lets Vehicle.GetInCar
    /// act, and disables the car's CharacterController; the car must carry Wander and
    /// CharacterController or the calls throw.
    /// </summary>
    public void GetInCar()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length))
        {
            if(hit.collider.gameObject.GetComponent<Vehicle>()!=null)
            {
                current_car = hit.collider.gameObject.GetComponent<Vehicle>();

                current_car.gameObject.GetComponent<Wander>().mounted = true;
                hit.collider.gameObject.GetComponent<Vehicle>().GetInCar();
                in_car = true;
                current_car.gameObject.GetComponent<CharacterController>().enabled = false;
                // GetOutCar puts this center back to zero.
                GameCore.instance.player.GetComponent<CharacterController>().center = new Vector3(0, -0.78f, 0);
            }
        }
    }

    /// <summary>
    /// Reverses GetInCar; does nothing when not in a car.
    /// </summary>
    public void GetOutCar()
    {
        if(in_car)
        {
            in_car = false;
            // Detaches the car from any parent while keeping its world position.
            current_car.gameObject.transform.SetParent(null, true);
            
            // Sets the jump flag on the player's FPController as the player leaves the car.
            GameCore.instance.player.GetComponent<FPController>().m_Jump = true;
            current_car.gameObject.GetComponent<Wander>().mounted = false;
            current_car.gameObject.GetComponent<CharacterController>().enabled = true;
            GameCore.instance.player.GetComponent<CharacterController>().center = new Vector3(0, 0, 0);
        }
    }

    public void AddForce()
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length))
        {
            if (hit.collider.gameObject.GetComponent<StandaloneObject>() != null && hit.collider.gameObject.GetComponent<Rigidbody>() != null)
            {
                // Force is applied at the hit point, so an off-center hit also gives the body
                // spin.
                hit.collider.gameObject.GetComponent<Rigidbody>().AddForceAtPosition(Camera.main.transform.forward.normalized * force, hit.point);
            }
        }
    }

    // Добавляет предмет у NPC
    public void AddItemNPC(int number) {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length)) {
            // Half a normal outward lands in the empty cell in front of the hit face; flooring
            // gives its corner. Example: hit (2.0, 1.3, 5.7) with normal (1, 0, 0) gives (2.5,
            // 1.3, 5.7), cell (2, 1, 5).
            Vector3 pos = hit.point + (hit.normal / 2);
            int x = Mathf.FloorToInt(pos.x);
            int y = Mathf.FloorToInt(pos.y);
            int z = Mathf.FloorToInt(pos.z);
            // Returns without spawning when the cell center (x+0.5, y+0.5, z+0.5) lies within
            // add_distance of the player.
            if (Vector3.Distance(new Vector3(x, y, z) + new Vector3(0.5f, 0.5f, 0.5f), GameCore.instance.player.transform.position) < add_distance) {
                return;
            }

            // Spawns at the cell's corner, with no half-cell offset.
            ObjectManager.instance.Spawn(number, new Vector3(x, y, z), Quaternion.identity, true);
        }
    }

    // Добавляет предмет
    public void AddItem(int number)
    {
        // Same placement as AddItemNPC, except the spawn point moves to the middle of the cell's
        // floor, (x+0.5, y, z+0.5).
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        if (Physics.Raycast(ray, out hit, ray_length))
        {
            Vector3 pos = hit.point + (hit.normal / 2);
            int x = Mathf.FloorToInt(pos.x);
            int y = Mathf.FloorToInt(pos.y);
            int z = Mathf.FloorToInt(pos.z);
            if (Vector3.Distance(new Vector3(x, y, z) + new Vector3(0.5f, 0.5f, 0.5f), GameCore.instance.player.transform.position)<add_distance)
            {
                return;
            }

            // Spawn - создание
            ObjectManager.instance.Spawn(number, new Vector3(x, y, z)+new Vector3(0.5f,0,0.5f), Quaternion.identity, true);
        }
    }

    // Добавляет блок
    public void AddCube()
    {
        RaycastHit hit;
        Ray ray;
        // Edit mode aims with the mouse instead of the crosshair and reaches five times further.
        if (!MyBuilder.instance.edit_mode)
        {
            ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }

        if (Physics.Raycast(ray, out hit, (MyBuilder.instance.edit_mode?ray_length*5:ray_length)))
        {
            Vector3 pos = hit.point + (hit.normal/2);
            // C# % keeps the sign of the dividend, so a negative world x gives a negative local x,
            // which is shifted up below. Example with size 16: x = -3.2 gives -4, then 12, in
            // chunk -16.
            int x = Mathf.FloorToInt(pos.x % GameCore.instance.chunk_x_size);
            int y = Mathf.FloorToInt(pos.y);
            int z = Mathf.FloorToInt(pos.z % GameCore.instance.chunk_z_size);

            // Origin in world units through floor division; example with size 16: x = 40.3 gives
            // floor(2.52) = 2, origin 32, local x 8.
            int chunk_x = Mathf.FloorToInt(pos.x / GameCore.instance.chunk_x_size) * GameCore.instance.chunk_x_size;
            int chunk_z = Mathf.FloorToInt(pos.z / GameCore.instance.chunk_z_size) * GameCore.instance.chunk_z_size;

            // The world cell, for the distance check and a standalone spawn; x and z index the chunk.
            Vector3 cell = new Vector3(Mathf.FloorToInt(pos.x), y, Mathf.FloorToInt(pos.z));
            if (Vector3.Distance(cell + new Vector3(0.5f, 0.5f, 0.5f), GameCore.instance.player.transform.position) < add_distance)
            {
                return;
            }

            // Terrain hits write into the chunk grid; any other collider falls back to spawning a
            // standalone object when the block id allows it.
            if (hit.collider.gameObject.tag == "Chunk" || hit.collider.gameObject.tag == "ChunkTransparent")
            {
                // The chunk is found by name, origin x and z joined by a space, from the shifted
                // point rather than the hit collider, so a face on a chunk border resolves to the
                // neighbor that holds the new cell; that chunk must exist.
                GameObject chunk = GameObject.Find(chunk_x + " " + chunk_z);

                // Example with size 16: x = -16.0 gives -16 % 16 = 0, so no shift is needed, and
                // the origin is -16.
                if (x < 0)
                {
                    x = GameCore.instance.chunk_x_size + x;
                }
                if (z < 0)
                {
                    z = GameCore.instance.chunk_z_size + z;
                }

                // The log entry takes the rotation already stored at the cell, read before
                // SetBlocks writes the block.
                DoChange(new Vector3(x, y, z), new Vector2(chunk_x, chunk_z), (byte)current_block, chunk.GetComponent<Chunk>().GetBlocksRot(x,y,z));
                chunk.GetComponent<Chunk>().SetBlocks(x, y, z, (byte)current_block);
                chunk.GetComponent<Chunk>().RebuildMesh();
            }
            else 
            {
                // Если блок не является блоком ландшафта, то попытаемся создать его как динамический объект
                if (ObjectManager.instance.isStandalone(current_block))
                {
                    // Spawns at the cell's corner, using world coordinates rather than the local x
                    // and z.
                    ObjectManager.instance.Spawn(current_block, cell, Quaternion.identity,true);
                }
            }
        }
    }

    /// <summary>
    /// Places current_block at a world cell with no ray, distance check or standalone fallback,
    /// using the same chunk mapping as the ray version; the chunk named for that origin must exist.
    /// </summary>
    public void AddCube(int x, int y, int z)
    {
        Vector3 pos = new Vector3(x, y, z);
            int newx = Mathf.FloorToInt(pos.x % GameCore.instance.chunk_x_size);
            int newy = Mathf.FloorToInt(pos.y);
            int newz = Mathf.FloorToInt(pos.z % GameCore.instance.chunk_z_size);

            int chunk_x = Mathf.FloorToInt(pos.x / GameCore.instance.chunk_x_size) * GameCore.instance.chunk_x_size;
            int chunk_z = Mathf.FloorToInt(pos.z / GameCore.instance.chunk_z_size) * GameCore.instance.chunk_z_size;

            GameObject chunk = GameObject.Find(chunk_x + " " + chunk_z);

            if (newx < 0)
            {
                newx = GameCore.instance.chunk_x_size + newx;
            }
            if (newz < 0)
            {
                newz = GameCore.instance.chunk_z_size + newz;
            }

            DoChange(new Vector3(newx, newy, newz), new Vector2(chunk_x, chunk_z), (byte)current_block, chunk.GetComponent<Chunk>().GetBlocksRot(newx, newy, newz));
            chunk.GetComponent<Chunk>().SetBlocks(newx, newy, newz, (byte)current_block);
            chunk.GetComponent<Chunk>().RebuildMesh();
    }

    /// <summary>
    /// Fills every cell of the inclusive box between two corners, in any corner order; the int
    /// casts truncate toward zero, so -0.5 becomes 0. Example: (0,0,0) and (2,1,0) fill 3 × 2 × 1 =
    /// 6 cells, each rebuilding its chunk's mesh through AddCube.
    /// </summary>
    public void BoxOfCubes(Vector3 v1, Vector3 v2, int num)
    {
        // current_block stays set to num after the call, so later AddCube calls place the same
        // block.
        current_block = num;

        int x1 = (int)v1.x;
        int x2 = (int)v2.x;
        int y1 = (int)v1.y;
        int y2 = (int)v2.y;
        int z1 = (int)v1.z;
        int z2 = (int)v2.z;

        int left = Mathf.Min(x1, x2);
        int right = Mathf.Max(x1, x2);
        int bottom = Mathf.Min(y1, y2);
        int top = Mathf.Max(y1, y2);
        int closer = Mathf.Min(z1, z2);
        int further = Mathf.Max(z1, z2);

        for (int i = bottom; i <= top; i++)
        {
            for (int j = closer; j <= further; j++)
            {
                for (int k = left; k <= right; k++)
                {
                    AddCube(k, i, j);
                }
            }
        }

        // Flags the first ChunkManager found for refresh once all cells are written.
        FindObjectOfType<ChunkManager>().need_refresh = true;
    }

    // Удаляет блок
    public void DelCube()
    {
        RaycastHit hit;
        Ray ray;
        if (!MyBuilder.instance.edit_mode)
        {
            ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }
        if (Physics.Raycast(ray, out hit, (MyBuilder.instance.edit_mode ? ray_length*5 : ray_length)))
        {
            // Half a normal inward lands inside the solid block that was hit, the reverse of
            // AddCube.
            Vector3 pos = hit.point - (hit.normal/2);
            // Only terrain colliders are handled; any other hit does nothing.
            if (hit.collider.gameObject.tag == "Chunk" || hit.collider.gameObject.tag == "ChunkTransparent")
            {
                Chunk current_chunk;
                // A ChunkTransparent collider's Chunk is read from its parent object.
                if (hit.collider.gameObject.tag == "Chunk")
                {
                    current_chunk = hit.collider.gameObject.GetComponent<Chunk>();
                } else
                {
                    current_chunk = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Chunk>();
                }
                // The local cell comes from the hit point but is applied to the collider's chunk.
                int x = Mathf.FloorToInt(pos.x % GameCore.instance.chunk_x_size);
                int y = Mathf.FloorToInt(pos.y);
                int z = Mathf.FloorToInt(pos.z % GameCore.instance.chunk_z_size);
                if (x < 0)
                {
                    x = GameCore.instance.chunk_x_size + x;
                }
                if (z < 0)
                {
                    z = GameCore.instance.chunk_z_size + z;
                }

                // Если блок растение, то растение уничтожим не сразу, а растение на 1 высоту выше нижнего блока
                if (current_chunk.plant_blocks.Contains(current_chunk.GetBlocks(x, y + 1, z)))
                {
                    DoChange(new Vector3(x, y + 1, z), new Vector2(current_chunk.chunk_xyz.x, current_chunk.chunk_xyz.z), 0, current_chunk.GetBlocksRot(x,y+1,z));
                    current_chunk.SetBlocks(x, y + 1, z, 0);
                }
                else
                {
                    // Block id 0 is written as empty, and the change log records it the same way.
                    DoChange(new Vector3(x, y, z), new Vector2(current_chunk.chunk_xyz.x, current_chunk.chunk_xyz.z), 0, current_chunk.GetBlocksRot(x, y, z));
                    current_chunk.SetBlocks(x, y, z, 0);
                }
                current_chunk.RebuildMesh();
            }
        }
    }

    // Вращение блока
    public void RotateCube()
    {
        RaycastHit hit;
        Ray ray;
        if (!MyBuilder.instance.edit_mode)
        {
            ray = Camera.main.ScreenPointToRay(img_crosshair.position);
        }
        else
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        }
        if (Physics.Raycast(ray, out hit, (MyBuilder.instance.edit_mode ? ray_length * 5 : ray_length)))
        {
            Vector3 pos = hit.point - (hit.normal / 2);
            if (hit.collider.gameObject.tag == "Chunk" || hit.collider.gameObject.tag == "ChunkTransparent")
            {
                Chunk current_chunk;
                if (hit.collider.gameObject.tag == "Chunk")
                {
                    current_chunk = hit.collider.gameObject.GetComponent<Chunk>();
                }
                else
                {
                    current_chunk = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Chunk>();
                }
                int x = Mathf.FloorToInt(pos.x % GameCore.instance.chunk_x_size);
                int y = Mathf.FloorToInt(pos.y);
                int z = Mathf.FloorToInt(pos.z % GameCore.instance.chunk_z_size);
                if (x < 0)
                {
                    x = GameCore.instance.chunk_x_size + x;
                }
                if (z < 0)
                {
                    z = GameCore.instance.chunk_z_size + z;
                }

                // Rotation happens first, so the logged entry holds the block id with its new
                // rotation.
                current_chunk.BlockRotate(x, y, z);
                DoChange(new Vector3(x, y, z), new Vector2(current_chunk.chunk_xyz.x, current_chunk.chunk_xyz.z), current_chunk.GetBlocks(x, y, z), current_chunk.GetBlocksRot(x,y,z));
                current_chunk.RebuildMesh();
            }
        }
    }

    private Vector3 GetChunkCoords(int x, int y, int z)
    {
        // Integer division truncates; example with size 16: x = 35 gives index 2.
        int x2 = Mathf.FloorToInt((x / GameCore.instance.chunk_x_size));
        int y2 = Mathf.FloorToInt((y / GameCore.instance.chunk_y_size));
        int z2 = Mathf.FloorToInt((z / GameCore.instance.chunk_z_size));
        return new Vector3(x2, y2, z2);
    }

    /// <summary>
    /// Builds a name from the chunk origin on all three axes; for example (35, 0, 3) with x and z
    /// sizes 16 gives world_chunk_32_0_0.
    /// </summary>
    private string GetChunkName(int x, int y, int z)
    {
        int x2 = Mathf.FloorToInt((x / GameCore.instance.chunk_x_size));
        int y2 = Mathf.FloorToInt((y / GameCore.instance.chunk_y_size));
        int z2 = Mathf.FloorToInt((z / GameCore.instance.chunk_z_size));
        x2 *= GameCore.instance.chunk_x_size;
        y2 *= GameCore.instance.chunk_y_size;
        z2 *= GameCore.instance.chunk_z_size;
        return "world_chunk_" + x2.ToString() + "_" + y2.ToString() + "_" + z2.ToString();
    }

    /// <summary>
    /// Replaces any logged change for the same local cell and chunk with the new one, appending it
    /// at the end, so the list keeps the order of the latest edits.
    /// </summary>
    public void DoChange(Vector3 pos,Vector2 chunk,byte block, byte rot)
    {           
        Change newblock = new Change(pos, chunk, block, rot);

        foreach(Change c in changes)
        {
            if(newblock.pos == c.pos && newblock.chunk == c.chunk)
            {
                // The break right after Remove ensures the enumerator is never advanced after the
                // list has changed.
                changes.Remove(c);
                break;
            }
        }
        changes.Add(newblock);
    }

}
