using UnityEngine;

/// <summary>
/// Copies one object's filter output into a static buffer so other filters can mix it in.
/// </summary>
public class SendBuffer : MonoBehaviour 
{
	const int channelCount = 2;
	/// <summary>
	/// Static, so it assumes a single SendBuffer in the scene.
	/// </summary>
	static bool isPlaying = false;
	
	void Update()
	{
		isPlaying = audio.isPlaying;
	}
	static float[] buffer = null;

	void Awake()
	{
        int bufferLength, numBuffers;
		AudioSettings.GetDSPBufferSize(out bufferLength, out numBuffers);
		// Sized for one DSP block of stereo; the filter callback resizes it to the block it receives
		// when the output has more channels.
		buffer = new float[bufferLength * channelCount];
	}


	// Audio Callback
	void OnAudioFilterRead( float[] data, int channels )
	{
		if( buffer.Length != data.Length )
			buffer = new float[data.Length];

		for( int i = 0, lengh = data.Length; i < lengh; ++i )
		{
			buffer[i] = data[i];
		}
	}


	public static void AddBuffer( float[] inputBuffer )
	{
		// Set from Update on the main thread, so it can lag one frame behind the audio thread.
		if( !isPlaying )
		{
			return;
		}

		if( inputBuffer.Length != buffer.Length )
		{
			Debug.LogError( "Buffer length mismatch! SendBuffer is broken - blame Halvorsen." );
			return;
		}

		// add to the input buffer
		for( int i = 0, lengh = inputBuffer.Length; i < lengh; ++i )
		{
			inputBuffer[i] += buffer[i];
		}
	}

}
