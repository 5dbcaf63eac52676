/* Stand-in for the OS log library (DllImport "log", src/Ixrelin/Debug/Api.cs): writes the message to
 * standard error as "tag: text". */
#include <stdio.h>

int __android_log_write(int prio, const char *tag, const char *text)
{
	(void)prio;
	fprintf(stderr, "%s: %s\n", tag != NULL ? tag : "", text != NULL ? text : "");
	return 1;
}
