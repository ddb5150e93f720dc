/* Stand-in for the native SoundEngine.dll: noises and music are kept as the real engine would keep
   them, and what would be heard is printed to standard output, a line each. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ENTRIES 256

static char *noises[MAX_ENTRIES];
static int noiseCount;
static int channelCount;

static char *musicFiles[MAX_ENTRIES];
static int musicAffiliations[MAX_ENTRIES];
static int musicCount;
static const char *playing;

/* Returns the id of a file that can be opened for reading, or -1. */
int PreloadNoise(const char *fileName)
{
    FILE *file = fopen(fileName, "rb");
    if (file == NULL || noiseCount == MAX_ENTRIES)
    {
        if (file != NULL)
            fclose(file);
        return -1;
    }
    fclose(file);
    noises[noiseCount] = strdup(fileName);
    return noiseCount++;
}

/* Returns a new channel id, or -1 for an id that PreloadNoise did not give. */
int PlayNoise(int preloadId, int loop)
{
    if (preloadId < 0 || preloadId >= noiseCount)
        return -1;
    printf("SoundEngine: noise %s on channel %d%s\n", noises[preloadId], ++channelCount, loop ? ", looping" : "");
    fflush(stdout);
    return channelCount;
}

void RegisterMusicFile(const char *musicFile, int musicAffiliation)
{
    if (musicCount == MAX_ENTRIES)
        return;
    musicFiles[musicCount] = strdup(musicFile);
    musicAffiliations[musicCount++] = musicAffiliation;
}

/* Stops the music playing and starts the first file registered under the affiliation. */
void StartMusic(int musicAffiliation)
{
    int i;
    if (playing != NULL)
        printf("SoundEngine: music %s stopped\n", playing);
    playing = NULL;
    for (i = 0; i < musicCount && playing == NULL; i++)
    {
        if (musicAffiliations[i] == musicAffiliation)
            playing = musicFiles[i];
    }
    if (playing != NULL)
        printf("SoundEngine: music %s, affiliation %d\n", playing, musicAffiliation);
    else
        printf("SoundEngine: no music registered under affiliation %d\n", musicAffiliation);
    fflush(stdout);
}
