/* Stand-in for the sound engine library (DllImport "sdlib_android", src/Ixrelin/Sound/SoundManager.cs).
 * A silent engine: it keeps banks and sound handles as the game creates them, but plays nothing.
 * A sound waits in standby until it is started; having no audio to play, a started sound is over at
 * once (play time 0, never looping). Volumes and pause states read back what was set. */
#include <stdint.h>
#include <string.h>

#define MAX_BANKS 256
#define MAX_SOUNDS 1024

typedef struct Sound {
	int id;
	int paused;
	float volume;
} Sound;

static int s_nextBank = 1;
static int s_nextSound = 1;
static int s_banks[MAX_BANKS];
static Sound s_sounds[MAX_SOUNDS];
static int s_soundsLimit = MAX_SOUNDS;
static float s_masterVolume = 1.0f;

static Sound *find_sound(int soundID)
{
	Sound *sound = &s_sounds[(unsigned)soundID % MAX_SOUNDS];
	return (soundID > 0 && sound->id == soundID) ? sound : NULL;
}

static int bank_exists(int bankID)
{
	return bankID > 0 && s_banks[(unsigned)bankID % MAX_BANKS] == bankID;
}

static int add_bank(void)
{
	int id = s_nextBank++;
	s_banks[(unsigned)id % MAX_BANKS] = id;
	return id;
}

static int live_sounds(void)
{
	int count = 0;
	for (int i = 0; i < MAX_SOUNDS; ++i) {
		if (s_sounds[i].id != 0) {
			++count;
		}
	}
	return count;
}

static int create_sound(int bankID)
{
	if (!bank_exists(bankID) || live_sounds() >= s_soundsLimit) {
		return 0;
	}
	int id = s_nextSound++;
	Sound *sound = &s_sounds[(unsigned)id % MAX_SOUNDS];
	sound->id = id;
	sound->paused = 0;
	sound->volume = 1.0f;
	return id;
}

static void remove_sound(int soundID)
{
	Sound *sound = find_sound(soundID);
	if (sound != NULL) {
		memset(sound, 0, sizeof(*sound));
	}
}

int SdSoundSystem_Create(const char *config) { (void)config; return 0; }
void SdSoundSystem_Release(void)
{
	memset(s_banks, 0, sizeof(s_banks));
	memset(s_sounds, 0, sizeof(s_sounds));
}
int SdSoundSystem_Suspend(void) { return 0; }
int SdSoundSystem_Resume(void) { return 0; }
void SdSoundSystem_StartTimerMSEC(int intervalTimeMSec, int priority) { (void)intervalTimeMSec; (void)priority; }
void SdSoundSystem_StartTimerVSYNC(int intervalTimeMSec, int priority) { (void)intervalTimeMSec; (void)priority; }
int SdSoundSystem_SetAssetManagerFromJava(void *assetMgr) { (void)assetMgr; return 0; }

int SdSoundSystem_AddData(void *akbData) { return akbData != NULL ? add_bank() : 0; }
int SdSoundSystem_AddStreamDataFromPath(const char *scdpath) { return scdpath != NULL ? add_bank() : 0; }
int SdSoundSystem_RemoveData(int bankID)
{
	if (!bank_exists(bankID)) {
		return -1;
	}
	s_banks[(unsigned)bankID % MAX_BANKS] = 0;
	return 0;
}
int SdSoundSystem_RemoveDataArray(const int *bankIDs, int length)
{
	int result = 0;
	for (int i = 0; i < length; ++i) {
		if (SdSoundSystem_RemoveData(bankIDs[i]) < 0) {
			result = -1;
		}
	}
	return result;
}
int SdSoundSystem_BankCtrl_IsLoop(int bankID, int soundID) { (void)bankID; (void)soundID; return 0; }

int SdSoundSystem_CreateSound(int bankID, int soundIndex) { (void)soundIndex; return create_sound(bankID); }
int SdSoundSystem_CreateLayoutSound(int bankID, int soundIndex) { (void)soundIndex; return create_sound(bankID); }
int SdSoundSystem_CreateSoundWithExternalID(int bankID, int soundIndex, int externalID) { (void)soundIndex; (void)externalID; return create_sound(bankID); }
int SdSoundSystem_CreateLayoutSoundWithExternalID(int bankID, int soundIndex, int externalID) { (void)soundIndex; (void)externalID; return create_sound(bankID); }
int SdSoundSystem_CreateRandomSound(int bankID) { return create_sound(bankID); }
int SdSoundSystem_CreateRandomSoundWithExternalID(int bankID, int externalID) { (void)externalID; return create_sound(bankID); }
int SdSoundSystem_CreateRandomLayoutSound(int bankID) { return create_sound(bankID); }
int SdSoundSystem_CreateRandomLayoutSoundWithExternalID(int bankID, int externalID) { (void)externalID; return create_sound(bankID); }

void SdSoundSystem_StopAllSounds(int transTimeMSec) { (void)transTimeMSec; memset(s_sounds, 0, sizeof(s_sounds)); }
int SdSoundSystem_SetMasterVolume(float masterVolume, int transTimeMSec) { (void)transTimeMSec; s_masterVolume = masterVolume; return 0; }
float SdSoundSystem_GetMasterVolume(void) { return s_masterVolume; }
int SdSoundSystem_SetSoundsLimit(int limit) { s_soundsLimit = limit > 0 && limit < MAX_SOUNDS ? limit : MAX_SOUNDS; return 0; }

/* Nothing to play: the sound is over as soon as it starts. */
int SdSoundSystem_SoundCtrl_Start(int soundID, int offsetTimeMSec)
{
	(void)offsetTimeMSec;
	if (find_sound(soundID) == NULL) {
		return -1;
	}
	remove_sound(soundID);
	return 0;
}
void SdSoundSystem_SoundCtrl_Stop(int soundID, int transTimeMSec) { (void)transTimeMSec; remove_sound(soundID); }
int SdSoundSystem_SoundCtrl_IsExist(int soundID) { return find_sound(soundID) != NULL; }
int SdSoundSystem_SoundCtrl_IsLoop(int soundID) { (void)soundID; return 0; }
void SdSoundSystem_SoundCtrl_SetPause(int soundID, int pauseOn, int transTimeMSec)
{
	(void)transTimeMSec;
	Sound *sound = find_sound(soundID);
	if (sound != NULL) {
		sound->paused = pauseOn != 0;
	}
}
int SdSoundSystem_SoundCtrl_IsPaused(int soundID)
{
	Sound *sound = find_sound(soundID);
	return sound != NULL && sound->paused;
}
void SdSoundSystem_SoundCtrl_SetVolume(int soundID, float volume, int transTimeMSec)
{
	(void)transTimeMSec;
	Sound *sound = find_sound(soundID);
	if (sound != NULL) {
		sound->volume = volume;
	}
}
float SdSoundSystem_SoundCtrl_GetVolume(int soundID)
{
	Sound *sound = find_sound(soundID);
	return sound != NULL ? sound->volume : 0.0f;
}
void SdSoundSystem_SoundCtrl_SetPitch(int soundID, float pitch, int transTimeMSec) { (void)soundID; (void)pitch; (void)transTimeMSec; }
void SdSoundSystem_SoundCtrl_SetPanning(int soundID, float panning, int transTimeMSec) { (void)soundID; (void)panning; (void)transTimeMSec; }
void SdSoundSystem_SoundCtrl_SetPosition(int soundID, float x, float y, float z) { (void)soundID; (void)x; (void)y; (void)z; }
int SdSoundSystem_SoundCtrl_GetPlayTime(int soundID) { (void)soundID; return 0; }
int SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(int soundID) { (void)soundID; return 0; }
void SdSoundSystem_SoundCtrl_SetBypassEffect(int soundID, int bypass, int transTimeMSec) { (void)soundID; (void)bypass; (void)transTimeMSec; }

void SdSoundSystem_Layout_SetCoordinateType(int type) { (void)type; }
void SdSoundSystem_Layout_SetListener(float x, float y, float z, float dx, float dy, float dz, float ux, float uy, float uz)
{
	(void)x; (void)y; (void)z; (void)dx; (void)dy; (void)dz; (void)ux; (void)uy; (void)uz;
}
void SdSoundSystem_Layout_SetListenerRotation(float x, float y, float z, float rx, float ry, float rz)
{
	(void)x; (void)y; (void)z; (void)rx; (void)ry; (void)rz;
}
