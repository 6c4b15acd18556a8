/*
 * Stand-in for the camera hardware behind the camera maker's native libraries. No camera and no
 * camera library exist on these machines, so this simulates the cameras that the driver talks to.
 * Built twice: into libgXusb.so (the CCD library, gXusb.dll) and, with -DCMOS, into libgXcmos.so
 * (the CMOS library, gXcmos.dll).
 *
 * GX_CCD_CAMERAS and GX_CMOS_CAMERAS list each library's camera ids, comma separated (one camera,
 * 1001 and 2001, when unset; "none" for none). When GX_CAMERA_LOG names a file, every call that changes a camera
 * appends a line there: the call's name, the camera id and the arguments.
 *
 * Pixel values are computed: each binned pixel holds the position of its first chip pixel
 * (x + chip width * y, y counted from the bottom edge, rows sent bottom first) plus the signal
 * collected, exposure seconds * (50 + (light ? 1000 * (filter + 1) : 0)) * binx * biny.
 */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#ifdef CMOS
#define CAMERA_LIST "GX_CMOS_CAMERAS"
#define DEFAULT_LIST "2001"
#define IS_CCD 0
#else
#define CAMERA_LIST "GX_CCD_CAMERAS"
#define DEFAULT_LIST "1001"
#define IS_CCD 1
#endif

#define MAX_HANDLES 32
#define NO_HANDLE 0xFFFFFFFFu
#define AMBIENT 20.0
#define CHIP_W ( IS_CCD ? 64 : 80 )
#define CHIP_D ( IS_CCD ? 48 : 60 )

typedef unsigned char byte;

typedef struct {
  int used;
  unsigned id;
  double temp_from, temp_time, temp_target; /* the chip moves from temp_from toward temp_target */
  unsigned filter, binx, biny, gain;
  double start, exptime;          /* exposure: start time, length */
  int light, exposing, image;     /* image: an exposure waits to be read */
  int x, y, w, d;                 /* the CMOS exposure's window */
  double move_until;
} camera;

static camera cameras[MAX_HANDLES];

#ifdef CMOS
static const char *read_modes[] = { "Standard", NULL };
#else
static const char *read_modes[] = { "Normal", "Low noise", "Preview", NULL };
#endif
static const char *filter_names[] = { "Luminance", "Red", "Green", "Blue", "H-alpha" };
static const int filter_offsets[] = { 0, 12, 10, 18, -25 };
static const unsigned filter_colors[] = { 0xFFFFFF, 0x0000FF, 0x00FF00, 0xFF0000, 0x4000C0 };

static double now( void )
{
  struct timespec ts;
  clock_gettime( CLOCK_REALTIME, &ts );
  return ts.tv_sec + ts.tv_nsec / 1e9;
}

static camera *get( unsigned handle )
{
  if( handle == 0 || handle > MAX_HANDLES || !cameras[handle - 1].used )
    return NULL;
  return &cameras[handle - 1];
}

static void log_call( camera *c, const char *name, const char *fmt, ... )
{
  const char *path = getenv( "GX_CAMERA_LOG" );
  FILE *f;
  va_list args;
  if( path == NULL || *path == 0 || ( f = fopen( path, "a" ) ) == NULL )
    return;
  fprintf( f, "%s %u", name, c->id );
  va_start( args, fmt );
  vfprintf( f, fmt, args );
  va_end( args );
  fputc( '\n', f );
  fclose( f );
}

static double chip_temperature( camera *c )
{
  return c->temp_target + ( c->temp_from - c->temp_target ) * exp( -( now() - c->temp_time ) / 2.0 );
}

typedef void ( *enum_callback )( unsigned id );

void Enumerate( enum_callback callback )
{
  const char *list = getenv( CAMERA_LIST );
  char *end;
  if( list == NULL )
    list = DEFAULT_LIST;
  while( *list ) {
    unsigned long id = strtoul( list, &end, 10 );
    if( end == list ) {
      list++;
      continue;
    }
    callback( (unsigned)id );
    list = end;
  }
}

static unsigned listed_id;
static int listed;

static void find_listed( unsigned id )
{
  if( id == listed_id )
    listed = 1;
}

unsigned Initialize2( unsigned id )
{
  int i;
  listed_id = id;
  listed = 0;
  Enumerate( find_listed );
  if( !listed )
    return NO_HANDLE;
  for( i = 0; i < MAX_HANDLES; i++ ) {
    if( !cameras[i].used ) {
      memset( &cameras[i], 0, sizeof( camera ) );
      cameras[i].used = 1;
      cameras[i].id = id;
      cameras[i].temp_from = cameras[i].temp_target = AMBIENT;
      cameras[i].temp_time = now();
      cameras[i].binx = cameras[i].biny = 1;
      return (unsigned)i + 1;
    }
  }
  return NO_HANDLE;
}

void Release( unsigned handle )
{
  camera *c = get( handle );
  if( c )
    c->used = 0;
}

byte GetBooleanParameter( unsigned handle, unsigned index, byte *value )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  switch( index ) {
  case 0: case 1: case 2: case 0x1000: *value = 1; break;         /* connected, subframe, read modes, chip */
  case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 0x10000:
    *value = IS_CCD; break;                                         /* shutter ... preflash, power */
  case 13: case 16: case 0x80: case 0x83: *value = !IS_CCD; break; /* gain, timestamp, RGB, x odd */
  case 15: case 0x81: case 0x82: case 0x84: case 0x100: *value = 0; break;
  default: return 0;
  }
  return 1;
}

byte GetIntegerParameter( unsigned handle, unsigned index, unsigned *value )
{
  camera *c = get( handle );
  unsigned n = 0;
  if( c == NULL )
    return 0;
  switch( index ) {
  case 0: *value = c->id; break;
  case 1: *value = CHIP_W; break;
  case 2: *value = CHIP_D; break;
  case 3: case 4: *value = IS_CCD ? 9000 : 3760; break;
  case 5: case 6: *value = IS_CCD ? 4 : 2; break;
  case 7: while( read_modes[n] ) n++; *value = n; break;
  case 8: *value = IS_CCD ? 5 : 0; break;
  case 9: *value = IS_CCD ? 1000 : 100; break;
  case 10: *value = 3600000; break;
  case 11: *value = 10000; break;
  case 12: *value = 0; break;
  case 13: *value = IS_CCD ? 2 : 0; break;
  case 14: *value = IS_CCD ? 200 : 0; break;
  case 15: *value = IS_CCD ? 3 : 0; break;
  case 16: *value = IS_CCD ? 0 : 100; break;
  case 17: *value = 65535; break;
  case 18: *value = CHIP_W * ( IS_CCD ? 2 : 1 ) / c->binx; break; /* line time in microseconds */
  default: return 0;
  }
  return 1;
}

byte GetStringParameter( unsigned handle, unsigned index, int length, char *text )
{
  camera *c = get( handle );
  char buffer[256];
  if( c == NULL )
    return 0;
  switch( index ) {
  case 0: case 0x1000: strcpy( buffer, IS_CCD ? "Stand-in CCD camera" : "Stand-in CMOS camera" ); break;
  case 1: strcpy( buffer, "Stand-in" ); break;
  case 2: sprintf( buffer, "%u", c->id ); break;
  case 3: sprintf( buffer, "%s %dx%d", IS_CCD ? "CCD" : "CMOS", CHIP_W, CHIP_D ); break;
  default: return 0;
  }
  snprintf( text, length, "%s", buffer );
  return 1;
}

byte GetValue( unsigned handle, unsigned index, float *value )
{
  camera *c = get( handle );
  double power;
  if( c == NULL )
    return 0;
  power = ( AMBIENT - chip_temperature( c ) ) / 50.0;
  if( power < 0 )
    power = 0;
  switch( index ) {
  case 0: *value = (float)chip_temperature( c ); break;
  case 1: *value = (float)( AMBIENT + 10 * power ); break;
  case 2: *value = (float)( AMBIENT + 2 ); break;
  case 3: *value = (float)AMBIENT; break;
  case 10: *value = 12.0f; break;
  case 11: *value = (float)power; break;
  case 20: *value = (float)( IS_CCD ? 1.5 : 4.0 / ( 1 + c->gain / 20.0 ) ); break;
  default: return 0;
  }
  return 1;
}

byte ReadPowerUtilization( unsigned handle, float *utilization )
{
  return GetValue( handle, 11, utilization );
}

void ClearSensor( unsigned handle )
{
  camera *c = get( handle );
  if( c )
    log_call( c, "ClearSensor", "" );
}

void Open( unsigned handle )
{
}

void Close( unsigned handle )
{
}

static void fill( camera *c, int x, int y, int w, int d, double exptime, unsigned length, unsigned short *buffer )
{
  double signal = exptime * ( 50 + ( c->light ? 1000.0 * ( c->filter + 1 ) : 0 ) ) * c->binx * c->biny;
  int row, col;
  for( row = 0; row < d; row++ ) {
    for( col = 0; col < w && (unsigned)( row * w + col ) < length / 2; col++ ) {
      double v = ( x + col ) * c->binx + CHIP_W * ( y + row ) * c->biny + floor( signal + 0.5 );
      buffer[row * w + col] = (unsigned short)( v > 65535 ? 65535 : v );
    }
  }
}

void BeginExposure( unsigned handle, byte use_shutter )
{
  camera *c = get( handle );
  if( c == NULL )
    return;
  c->light = use_shutter;
  c->start = now();
  c->exposing = 1;
  c->image = 0;
}

void EndExposure( unsigned handle, byte use_shutter, byte abort_data )
{
  camera *c = get( handle );
  if( c == NULL || !c->exposing )
    return;
  c->exposing = 0;
  c->exptime = now() - c->start;
  c->image = !abort_data;
}

byte GetImage( unsigned handle, int x, int y, int w, int d, unsigned length, unsigned short *buffer )
{
  camera *c = get( handle );
  if( c == NULL || !c->image )
    return 0;
  fill( c, x, y, w, d, c->exptime, length, buffer );
  return 1;
}

byte GetImageExposure( unsigned handle, double exptime, byte use_shutter, int x, int y, int w, int d,
                       unsigned length, unsigned short *buffer )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  c->light = use_shutter;
  c->start = now();
  usleep( (useconds_t)( exptime * 1e6 ) );
  fill( c, x, y, w, d, exptime, length, buffer );
  return 1;
}

byte StartExposure( unsigned handle, double exptime, byte use_shutter, int x, int y, int w, int d )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  c->light = use_shutter;
  c->start = now();
  c->exptime = exptime;
  c->x = x;
  c->y = y;
  c->w = w;
  c->d = d;
  c->exposing = 1;
  c->image = 0;
  return 1;
}

byte ImageReady( unsigned handle, byte *ready )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  if( c->exposing && now() - c->start >= c->exptime ) {
    c->exposing = 0;
    c->image = 1;
  }
  *ready = (byte)c->image;
  return 1;
}

byte AbortExposure( unsigned handle, byte download )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  if( c->exposing ) {
    c->exposing = 0;
    c->exptime = now() - c->start;
    c->image = download;
  }
  return 1;
}

byte ReadImage( unsigned handle, unsigned length, unsigned short *buffer )
{
  byte ready;
  camera *c = get( handle );
  if( c == NULL || !ImageReady( handle, &ready ) || !ready )
    return 0;
  fill( c, c->x, c->y, c->w, c->d, c->exptime, length, buffer );
  return 1;
}

byte GetImageTimeStamp( unsigned handle, int *year, int *month, int *day, int *hour, int *minute, double *second )
{
  camera *c = get( handle );
  time_t whole;
  struct tm t;
  if( c == NULL || c->start == 0 )
    return 0;
  whole = (time_t)c->start;
  gmtime_r( &whole, &t );
  *year = t.tm_year + 1900;
  *month = t.tm_mon + 1;
  *day = t.tm_mday;
  *hour = t.tm_hour;
  *minute = t.tm_min;
  *second = t.tm_sec + ( c->start - whole );
  return 1;
}

byte EnumerateFilters2( unsigned handle, unsigned index, int length, char *text, unsigned *color, int *offset )
{
  unsigned count;
  if( !GetIntegerParameter( handle, 8, &count ) || index >= count )
    return 0;
  snprintf( text, length, "%s", filter_names[index] );
  *color = filter_colors[index];
  *offset = filter_offsets[index];
  return 1;
}

byte EnumerateReadModes( unsigned handle, int index, int length, char *text )
{
  unsigned count;
  if( !GetIntegerParameter( handle, 7, &count ) || index < 0 || (unsigned)index >= count )
    return 0;
  snprintf( text, length, "%s", read_modes[index] );
  return 1;
}

byte SetReadMode( unsigned handle, int mode )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  log_call( c, "SetReadMode", " %d", mode );
  return 1;
}

byte SetBinning( unsigned handle, unsigned x, unsigned y )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  c->binx = x;
  c->biny = y;
  log_call( c, "SetBinning", " %u %u", x, y );
  return 1;
}

byte SetFilter( unsigned handle, unsigned index )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  c->filter = index;
  log_call( c, "SetFilter", " %u", index );
  return 1;
}

void SetTemperature( unsigned handle, float temperature )
{
  camera *c = get( handle );
  if( c == NULL )
    return;
  c->temp_from = chip_temperature( c );
  c->temp_time = now();
  c->temp_target = temperature < AMBIENT - 50 ? AMBIENT - 50 : temperature;
  log_call( c, "SetTemperature", " %.2f", temperature );
}

void SetGain( unsigned handle, unsigned gain )
{
  camera *c = get( handle );
  if( c == NULL )
    return;
  c->gain = gain;
  log_call( c, "SetGain", " %u", gain );
}

byte SetWindowHeating( unsigned handle, byte on )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  log_call( c, "SetWindowHeating", " %u", on );
  return 1;
}

byte SetPreflash( unsigned handle, double time, unsigned clear_num )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  log_call( c, "SetPreflash", " %.2f %u", time, clear_num );
  return 1;
}

byte SetFan( unsigned handle, byte on )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  log_call( c, "SetFan", " %u", on );
  return 1;
}

byte MoveTelescope( unsigned handle, short ra, short dec )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  c->move_until = now() + ( abs( ra ) > abs( dec ) ? abs( ra ) : abs( dec ) ) / 1000.0;
  log_call( c, "MoveTelescope", " %d %d", ra, dec );
  return 1;
}

byte MoveInProgress( unsigned handle, byte *moving )
{
  camera *c = get( handle );
  if( c == NULL )
    return 0;
  *moving = now() < c->move_until;
  return 1;
}
