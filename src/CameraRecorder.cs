using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

//This script can record and replay simple camera animations - any given camera with this component will store the camera positions on the x,y,z axis during recording.
//These vectors can then be replayed later on the same camera or assigned to any other camera.

//The script will also save the recorded vectors out as a .txt file that can be used during development - it will also look for a .txt file with the specified name during the replay state
//and will use that information instead of the recorded vectors. This way we can store the animations in a nice text file with no need to recompile the game.


public class CameraRecorder : MonoBehaviour {

	/// <summary>
	/// Set in the inspector before play; REPLAYING reads the file in Start and RECORDING writes it
	/// on quit.
	/// </summary>
	public enum record_state
    {
        INACTIVE,
        RECORDING,
        REPLAYING,
    }

    public enum record_info
    {
        ROTATION,
        POSITION,
        ROTATION_AND_POSITION,
    }

    public record_state m_record_state = record_state.INACTIVE;
    public record_info m_record_type = record_info.ROTATION;

    public string file_name = "record_data";

    

    private Transform m_transform;

    private List<Vector3> m_recorded_data = new List<Vector3>();
    private int m_current_frame = 0;

    private string file_path;
	void Start () {
        // The file sits beside the project data, e.g. <dataPath>/record_data.txt.
        file_path = Application.dataPath + "/" + file_name + ".txt";

        m_transform = transform;

        if(m_record_state == record_state.REPLAYING)
        {
            using (FileStream ins = new FileStream(file_path, FileMode.Open))
            {
                using (StreamReader read = new StreamReader(ins))
                {
                    string message;
                    message = read.ReadLine();
                    // The first line holds the record_info number, overriding the inspector value.
                    m_record_type = (record_info) Convert.ToInt32(message);
                    while ((message = read.ReadLine()) != null)
                    {
                        // Each line is "x y z"; a field that does not parse becomes 0, while fewer
                        // than three fields throws.
                        string[] values = message.Split(' ');
                        float x;
                        float.TryParse(values[0], out x);

                        float y;
                        float.TryParse(values[1], out y);

                        float z;
                        float.TryParse(values[2], out z);

                        m_recorded_data.Add(new Vector3(x, y, z));
                    }
                    read.Close();
                    read.Dispose();
                }
            }
        }   
	}

    void LateUpdate()
    {
        if(m_record_state == record_state.RECORDING)
        {
            if(m_record_type == record_info.ROTATION || m_record_type == record_info.ROTATION_AND_POSITION)
            {
                // Rotation is stored before position, so in ROTATION_AND_POSITION the list
                // alternates rotation, position per frame.
                m_recorded_data.Add(m_transform.rotation.eulerAngles);
            }

            if (m_record_type == record_info.POSITION || m_record_type == record_info.ROTATION_AND_POSITION)
            {
                m_recorded_data.Add(m_transform.position);
            }
            
        }

        else if(m_record_state == record_state.REPLAYING)
        {
            // Playback is frame-based, one entry per LateUpdate, so speed follows frame rate
            // rather than time.
            if (m_current_frame == m_recorded_data.Count)
            {
                m_record_state = record_state.INACTIVE;
                return;
            }

            if (m_record_type == record_info.ROTATION)
            {
                m_transform.localEulerAngles = m_recorded_data[m_current_frame];
            }

            else if (m_record_type == record_info.POSITION)
            {
                m_transform.position = m_recorded_data[m_current_frame];
            }

            else if (m_record_type == record_info.ROTATION_AND_POSITION)
            {
                m_transform.localEulerAngles = m_recorded_data[m_current_frame];
                // Consumes the paired position entry; an odd entry count would index past the end
                // here.
                m_current_frame++;
                m_transform.position = m_recorded_data[m_current_frame];
            }

            m_current_frame++;
        }
    }

    public void OnApplicationQuit()
    {
        if(m_record_state == record_state.RECORDING)
        {
            StringBuilder record = new StringBuilder();
            // Numbers are written with the current culture, and Start parses them the same way, so
            // both sides must share that culture.
            record.Append((int)m_record_type).AppendLine();
            for (int i = 0; i < m_recorded_data.Count; i++)
            {
                Vector3 current_value = m_recorded_data[i];
                record.Append(current_value.x).Append(" ").Append(current_value.y).Append(" ").Append(current_value.z);

                // No trailing newline, so the reader never sees an empty last line.
                if (i < m_recorded_data.Count - 1)
                    record.AppendLine();
            }

            using (var stream = new FileStream(file_path, FileMode.Create))
            {
                using (var write = new StreamWriter(stream))
                {
                    write.Write(record.ToString());
                    write.Close();
                    write.Dispose();
                }
            }
        }
    }
}
