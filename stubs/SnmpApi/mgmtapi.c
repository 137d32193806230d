/*
 * Stand-in for the Windows SNMP Management API (mgmtapi.dll), the SNMP utility API (snmpapi.dll) and
 * kernel32.dll's GetLastError, for SnmpWindows.SnmpManager under Mono on Linux. Mono's dllmap
 * (JalvaTec.Core.dll.config) sends the three DLL names to this library, libmgmtapi.so.
 * Only the functions SnmpManager calls are here, with the struct layout of its C# declarations
 * (64-bit). The SNMP work is done by Debian's net-snmp (libsnmp-dev): SnmpMgrOpen opens an SNMPv1
 * community session, SnmpMgrRequest sends the request with the names of the bindings and puts the
 * agent's bindings and error fields back. Memory is malloc'd and freed as the SnmpUtil*Free calls expect.
 * GetLastError gives this thread's last error of these functions: 40 (SNMP_MGMTAPI_TIMEOUT) on a
 * timeout, 47 (SNMP_MGMTAPI_INVALID_SESSION) for a null session, else net-snmp's error number.
 */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <net-snmp/net-snmp-config.h>
#include <net-snmp/net-snmp-includes.h>

typedef int BOOL;

typedef struct { unsigned int idLength; unsigned int *ids; } AsnObjectIdentifier;
typedef struct { unsigned char *stream; unsigned int length; BOOL dynamic; } AsnOctetString;
typedef struct {
	unsigned char asnType;
	union {
		int number;
		unsigned int unsigned32;
		unsigned long long counter64;
		AsnOctetString string;
		AsnObjectIdentifier object;
	} asnValue;
} AsnAny;
typedef struct { AsnObjectIdentifier name; AsnAny value; } SnmpVarBind;
typedef struct { SnmpVarBind *list; unsigned int len; } SnmpVarBindList;

_Static_assert(sizeof(AsnAny) == 24 && sizeof(SnmpVarBind) == 40 && sizeof(SnmpVarBindList) == 16,
	"layout of the C# declarations");

static __thread unsigned int last_error;

unsigned int GetLastError(void)
{
	return last_error;
}

void *SnmpUtilMemAlloc(unsigned int nBytes)
{
	return calloc(1, nBytes);
}

void SnmpUtilMemFree(void *pMem)
{
	free(pMem);
}

void SnmpUtilOidFree(AsnObjectIdentifier *pOid)
{
	free(pOid->ids);
	pOid->ids = NULL;
	pOid->idLength = 0;
}

static void value_free(AsnAny *value)
{
	switch (value->asnType) {
	case ASN_OCTET_STR: case ASN_IPADDRESS: case ASN_OPAQUE:
		if (value->asnValue.string.dynamic)
			free(value->asnValue.string.stream);
		break;
	case ASN_OBJECT_ID:
		SnmpUtilOidFree(&value->asnValue.object);
		break;
	}
	value->asnType = ASN_NULL;
}

void SnmpUtilVarBindListFree(SnmpVarBindList *pVbl)
{
	for (unsigned int i = 0; pVbl->list != NULL && i < pVbl->len; i++) {
		SnmpUtilOidFree(&pVbl->list[i].name);
		value_free(&pVbl->list[i].value);
	}
	free(pVbl->list);
	pVbl->list = NULL;
	pVbl->len = 0;
}

static void oid_copy(AsnObjectIdentifier *target, const oid *name, size_t length)
{
	target->ids = malloc((length ? length : 1) * sizeof(unsigned int));
	target->idLength = (unsigned int) length;
	for (size_t i = 0; i < length; i++)
		target->ids[i] = (unsigned int) name[i];
}

static void init_library(void)
{
	init_snmp("mgmtapi");
}

static void init_once(void)
{
	static pthread_once_t once = PTHREAD_ONCE_INIT;
	pthread_once(&once, init_library);
}

/* Text such as ".1.3.6.1.2.1.1.1.0" (or a name from the loaded MIBs) to an OID. */
BOOL SnmpMgrStrToOid(const char *str, AsnObjectIdentifier *oidOut)
{
	oid name[MAX_OID_LEN];
	size_t length = MAX_OID_LEN;
	init_once();
	if (!read_objid(str, name, &length)) {
		last_error = (unsigned int) -snmp_errno;
		return 0;
	}
	oid_copy(oidOut, name, length);
	return 1;
}

/* nTimeOut is in milliseconds. Returns NULL when the session cannot be opened (such as a bad address). */
void *SnmpMgrOpen(const char *lpAgentAddress, const char *lpAgentCommunity, int nTimeOut, int nRetries)
{
	netsnmp_session settings;
	void *session;
	init_once();
	snmp_sess_init(&settings);
	settings.peername = (char *) lpAgentAddress;
	settings.version = SNMP_VERSION_1;
	settings.community = (u_char *) lpAgentCommunity;
	settings.community_len = strlen(lpAgentCommunity);
	settings.timeout = (long) nTimeOut * 1000L;
	settings.retries = nRetries;
	session = snmp_sess_open(&settings);
	if (session == NULL)
		last_error = (unsigned int) -settings.s_snmp_errno;
	return session;
}

BOOL SnmpMgrClose(void *session)
{
	if (session == NULL) {
		last_error = 47;
		return 0;
	}
	return snmp_sess_close(session);
}

static void value_copy(AsnAny *target, const netsnmp_variable_list *vb)
{
	target->asnType = vb->type;
	switch (vb->type) {
	case ASN_INTEGER:
		target->asnValue.number = (int) *vb->val.integer;
		break;
	case ASN_COUNTER: case ASN_GAUGE: case ASN_TIMETICKS: case ASN_UINTEGER:
		target->asnValue.unsigned32 = (unsigned int) *vb->val.integer;
		break;
	case ASN_COUNTER64:
		target->asnValue.counter64 = ((unsigned long long) vb->val.counter64->high << 32) | vb->val.counter64->low;
		break;
	case ASN_OCTET_STR: case ASN_IPADDRESS: case ASN_OPAQUE:
		target->asnValue.string.stream = malloc(vb->val_len ? vb->val_len : 1);
		memcpy(target->asnValue.string.stream, vb->val.string, vb->val_len);
		target->asnValue.string.length = (unsigned int) vb->val_len;
		target->asnValue.string.dynamic = 1;
		break;
	case ASN_OBJECT_ID:
		oid_copy(&target->asnValue.object, vb->val.objid, vb->val_len / sizeof(oid));
		break;
	}
}

/*
 * Sends a request of requestType (the PDU tag, 0xA0 for a get) for the names in the list. On an
 * answer the list is replaced by the agent's bindings and errorStatus/errorIndex are set; returns 1.
 * Returns 0 when no answer comes (timeout) or the request cannot be sent.
 */
int SnmpMgrRequest(void *session, unsigned char requestType, SnmpVarBindList *variableBindings,
	int *errorStatus, int *errorIndex)
{
	netsnmp_pdu *request, *response = NULL;
	netsnmp_variable_list *vb;
	oid name[MAX_OID_LEN];
	unsigned int i, count = 0;
	int status;

	if (session == NULL) {
		last_error = 47;
		return 0;
	}
	request = snmp_pdu_create(requestType);
	for (i = 0; i < variableBindings->len; i++) {
		AsnObjectIdentifier *id = &variableBindings->list[i].name;
		for (unsigned int j = 0; j < id->idLength && j < MAX_OID_LEN; j++)
			name[j] = id->ids[j];
		snmp_add_null_var(request, name, id->idLength < MAX_OID_LEN ? id->idLength : MAX_OID_LEN);
	}
	status = snmp_sess_synch_response(session, request, &response);
	if (status != STAT_SUCCESS || response == NULL) {
		if (status == STAT_TIMEOUT) {
			last_error = 40;
		} else {
			int clib, snmp;
			char *text = NULL;
			snmp_sess_error(session, &clib, &snmp, &text);
			free(text);
			last_error = (unsigned int) -snmp;
		}
		if (response != NULL)
			snmp_free_pdu(response);
		return 0;
	}

	*errorStatus = (int) response->errstat;
	*errorIndex = (int) response->errindex;
	SnmpUtilVarBindListFree(variableBindings);
	for (vb = response->variables; vb != NULL; vb = vb->next_variable)
		count++;
	variableBindings->list = calloc(count ? count : 1, sizeof(SnmpVarBind));
	variableBindings->len = count;
	for (i = 0, vb = response->variables; vb != NULL; vb = vb->next_variable, i++) {
		oid_copy(&variableBindings->list[i].name, vb->name, vb->name_length);
		value_copy(&variableBindings->list[i].value, vb);
	}
	snmp_free_pdu(response);
	return 1;
}
