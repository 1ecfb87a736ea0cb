/*
 * Stand-in for the OculusMediaSurface native plugin that MoviePlayerAndroid P/Invokes
 * ([DllImport("OculusMediaSurface")], src/Assets/Scripts/Quarafen/MoviePlayer.cs).
 * On a device it owns an Android SurfaceTexture that MediaPlayer decodes into and an OpenGL
 * texture Unity draws. Plain here: nothing is rendered; it keeps a little state and returns a
 * fake, non-null surface handle and texture handle. The build compiles it with gcc into
 * libOculusMediaSurface.so (see OculusMediaSurface.targets).
 */

static int initialized = 0;
static int event_base = 0;
static int texture_width = 0;
static int texture_height = 0;

/* Fake handles: the address of a static object, so never null and stable. */
static int surface_object = 1;
static int native_texture = 2;

void OVR_Media_Surface_Init(void)
{
	initialized = 1;
}

void OVR_Media_Surface_SetEventBase(int eventBase)
{
	event_base = eventBase;
}

void *OVR_Media_Surface_GetObject(void)
{
	return &surface_object;
}

void *OVR_Media_Surface_GetNativeTexture(void)
{
	return &native_texture;
}

void OVR_Media_Surface_SetTextureParms(int texWidth, int texHeight)
{
	texture_width = texWidth;
	texture_height = texHeight;
}
