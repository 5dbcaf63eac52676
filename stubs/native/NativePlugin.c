/* Stand-in for the game's native plug-in (DllImport "NativePlugin", src/Ixrelin/Common/NativePlugin.cs).
 * getCryKey2: "IV,Key" for App.Api.AesIV/AesKey, 16 hex digits each, computed from its argument (64-bit
 *   FNV-1a over a label and the value's bytes, one label for the IV, another for the key): this stand-in's
 *   own key, the same for the same argument.
 * getBattleScoreHash: a real hash (32-bit FNV-1a) over the score and its salt.
 * Physics: an instance that holds no bone groups, so it simulates nothing.
 * getTargetDevice: this machine is none of the listed targets (Unknown). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static uint64_t keyHash(char label, uint32_t value)
{
	uint64_t hash = 14695981039346656037ull;
	hash = (hash ^ (uint8_t)label) * 1099511628211ull;
	for (int i = 0; i < 4; ++i)
		hash = (hash ^ ((value >> (8 * i)) & 0xffu)) * 1099511628211ull;
	return hash;
}

const char *getCryKey2(uint32_t value)
{
	static char key[34];
	snprintf(key, sizeof key, "%016llx,%016llx", (unsigned long long)keyHash('I', value), (unsigned long long)keyHash('K', value));
	return key;
}

uint32_t getBattleScoreHash(int32_t score, uint32_t salt)
{
	uint32_t hash = 2166136261u;
	uint32_t words[2] = { (uint32_t)score, salt };
	for (int w = 0; w < 2; ++w) {
		for (int i = 0; i < 4; ++i) {
			hash ^= (words[w] >> (8 * i)) & 0xffu;
			hash *= 16777619u;
		}
	}
	return hash;
}

typedef struct PhysicsInstance {
	void *skeleton;
	float baseScale;
	void *raycast;
} PhysicsInstance;

void *createPhysicsInstance2(void *skeleton, float baseScale, void *raycast)
{
	PhysicsInstance *instance = calloc(1, sizeof(PhysicsInstance));
	if (instance != NULL) {
		instance->skeleton = skeleton;
		instance->baseScale = baseScale;
		instance->raycast = raycast;
	}
	return instance;
}

/* Accepts the physics data; the stand-in builds no bone groups from it. */
int setupPhysicsInstance(void *instance, void *phb)
{
	(void)phb;
	return instance != NULL;
}

void removePhysicsBone(void *data) { free(data); }
void updatePhysicsBone(void *data, float delta) { (void)data; (void)delta; }
void resetPhysicsBone(void *data, float backSimulateTime) { (void)data; (void)backSimulateTime; }
void addPhysicsWind(void *instance, float dirX, float dirY, float dirZ, int level, float ratio, float time)
{
	(void)instance; (void)dirX; (void)dirY; (void)dirZ; (void)level; (void)ratio; (void)time;
}
void resetPhysicsWind(void *instance) { (void)instance; }
void setLookAtPosition(void *instance, float posX, float posY, float posZ) { (void)instance; (void)posX; (void)posY; (void)posZ; }
float getHipMoveDistance(void *instance) { (void)instance; return 0.0f; }
int getInstanceCount(void *instance) { (void)instance; return 0; }
const char *getInstanceName(void *instance, int index) { (void)instance; (void)index; return NULL; }
void startInstance(void *instance, int index) { (void)instance; (void)index; }
void stopInstance(void *instance, int index) { (void)instance; (void)index; }
int isInstanceRunning(void *instance, int index) { (void)instance; (void)index; return 0; }

int getTargetDevice(void)
{
	return -1;
}
