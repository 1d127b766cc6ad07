/* Stand-in for the camera driver library (camplug), which is not to be had on Linux.
 *
 * It exports what the firmware updater (Updater) and the main program (PixelWrench2)
 * call: ProgrammerPlug_N (send a request block), CloseCameraPort_N, OptionDialog_N
 * (N = camera type 0..3) and MeasureExposure_0, and keeps a small camera of its own:
 *   CAMERA_UNITS  comma list of the unit numbers that answer, e.g. "8,3" (unit 0 is the ADC
 *                 unit; on the multi-unit type 2, unit 0 means the master, unit 8, as the
 *                 callers treat it). Read at every hook-up.
 *   CAMERA_LOG    file that gets one line per request, so a run shows what reached the camera.
 * Commands: 0 hook-up (unit in slot 2; a reply text and the unit's image count back),
 * 8 status ("V" and the firmware version as four hex digits), 11 store firmware (slot 3 is the
 * file's path; the file must open, and its build number, the four digits before ".bin", becomes
 * the unit's version), 17 fast shot (the unit's image count goes up). Any other command is
 * logged only.
 * Built by the build (Directory.Build.targets, UsesCamera) into bin/libcamplug.so.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>

/* The request block: the command, then six slots (the updater's names; the main program calls
 * them is_burst, subarray_n, txspi_n, is_transparent, reg_int, filter_str). */
struct pix_request {
	int command;
	int trigger;
	int image;
	char *rows;
	int columns;
	int depth;
	char *image_ptr;
};

#define REPLY_SIZE 400	/* the callers' reply buffers */
#define UNITS 13	/* unit 0 (ADC) and units 1 to 12 */
#define FIRST_VERSION 0x0064	/* the version a unit reports before any firmware is stored */

static int hooked[4] = { -1, -1, -1, -1 };	/* the unit each camera type is hooked to */
static int version[4][UNITS];
static int images[4][UNITS];

static void log_line(int type, const char *fmt, ...)
{
	const char *name = getenv("CAMERA_LOG");
	FILE *f;
	va_list ap;

	if (name == NULL || *name == 0 || (f = fopen(name, "a")) == NULL)
		return;
	fprintf(f, "type %d: ", type);
	va_start(ap, fmt);
	vfprintf(f, fmt, ap);
	va_end(ap);
	fputc('\n', f);
	fclose(f);
}

static int answers(int unit)
{
	const char *list = getenv("CAMERA_UNITS");
	char *end;

	while (list != NULL && *list) {
		long n = strtol(list, &end, 10);
		if (end == list)
			break;
		if (n == unit)
			return 1;
		list = end;
		while (*list == ',' || *list == ' ')
			list++;
	}
	return 0;
}

static void reply(struct pix_request *pix, const char *text)
{
	if (pix->image_ptr != NULL)
		snprintf(pix->image_ptr, REPLY_SIZE, "%s", text);
}

static void hook_up(int type, struct pix_request *pix)
{
	int unit = pix->image;
	char text[64];

	if (type == 2 && unit == 0)
		unit = 8;
	hooked[type] = -1;
	if (unit < 0 || unit >= UNITS || !answers(unit)) {
		reply(pix, "");
		log_line(type, "hook-up unit %d: no answer", unit);
		return;
	}
	hooked[type] = unit;
	if (version[type][unit] == 0)
		version[type][unit] = FIRST_VERSION;
	snprintf(text, sizeof text, "unit %d hooked up", unit);
	reply(pix, text);
	pix->image = images[type][unit];
	log_line(type, "hook-up unit %d: %d images", unit, images[type][unit]);
}

static void store_firmware(int type, int unit, const char *path)
{
	FILE *f = path ? fopen(path, "rb") : NULL;
	long size;
	const char *name, *dot;
	int build = 0;

	if (f == NULL) {
		log_line(type, "store firmware unit %d: cannot read %s", unit, path ? path : "(no path)");
		return;
	}
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	fclose(f);
	/* The build number is the four digits just before the extension, as the updater reads it. */
	name = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
	dot = strrchr(name, '.');
	if (dot != NULL && dot - name >= 4)
		build = atoi(dot - 4);
	version[type][unit] = build;
	log_line(type, "store firmware unit %d: %s, %ld bytes, version %04X", unit, path, size, build);
}

static void plug(int type, struct pix_request *pix)
{
	int unit = hooked[type];
	char text[16];

	if (pix->command == 0) {
		hook_up(type, pix);
		return;
	}
	if (unit < 0) {
		reply(pix, "");
		log_line(type, "command %d: no camera hooked up", pix->command);
		return;
	}
	switch (pix->command) {
	case 8:
		snprintf(text, sizeof text, "V%04X", version[type][unit] & 0xFFFF);
		reply(pix, text);
		log_line(type, "status unit %d: %s", unit, text);
		break;
	case 11:
		store_firmware(type, unit, pix->rows);
		break;
	case 17:
		images[type][unit]++;
		log_line(type, "fast shot unit %d: image %d", unit, images[type][unit]);
		break;
	default:
		reply(pix, "");
		log_line(type, "command %d unit %d: slots %d %d %d %d", pix->command, unit,
			pix->trigger, pix->image, pix->columns, pix->depth);
	}
}

static void close_port(int type)
{
	if (hooked[type] >= 0)
		log_line(type, "close unit %d", hooked[type]);
	hooked[type] = -1;
}

static void option_dialog(int type, void *owner)
{
	log_line(type, "option dialog unit %d (owner %p)", hooked[type], owner);
}

void ProgrammerPlug_0(struct pix_request *pix) { plug(0, pix); }
void ProgrammerPlug_1(struct pix_request *pix) { plug(1, pix); }
void ProgrammerPlug_2(struct pix_request *pix) { plug(2, pix); }
void ProgrammerPlug_3(struct pix_request *pix) { plug(3, pix); }
void CloseCameraPort_0(void) { close_port(0); }
void CloseCameraPort_1(void) { close_port(1); }
void CloseCameraPort_2(void) { close_port(2); }
void CloseCameraPort_3(void) { close_port(3); }
void OptionDialog_0(void *owner) { option_dialog(0, owner); }
void OptionDialog_1(void *owner) { option_dialog(1, owner); }
void OptionDialog_2(void *owner) { option_dialog(2, owner); }
void OptionDialog_3(void *owner) { option_dialog(3, owner); }

void MeasureExposure_0(int mode)
{
	log_line(0, "measure exposure unit %d: mode %d", hooked[0], mode);
}
